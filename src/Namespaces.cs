// Namespaces that some files import but that hold nothing the game uses.
namespace SampleClassLibrary { }
namespace Server { }
namespace UI { }
namespace PlayerProperties { }
namespace Network.Packet { }
namespace Plugins.NLib.JsonParser { }
