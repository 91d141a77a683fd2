// Stand-in for BepInEx, Jotunn and Valheim's namespaces: the mod's sources import these and use nothing from them.
namespace BepInEx { }
namespace BepInEx.Configuration { }
namespace Jotunn.Configs { }
namespace Jotunn.Entities { }
namespace Jotunn.Extensions { }
namespace Jotunn.Managers { }
namespace Jotunn.Utils { }
namespace Valheim { }
namespace UnityEngine.SceneManagement { }
