// Stand-ins for UnityEngine.Networking and UnityEngine.SceneManagement: the game imports them and uses nothing, so they only hold the names.
namespace UnityEngine.Networking
{
	public class UnityWebRequest { }
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager { }
}
