// Stand-in for DOTween: the game imports the namespace and uses nothing from it.
namespace DG.Tweening
{
	internal static class NamespaceHolder { }
}
