// Namespaces that files import but use nothing from.
namespace PribeZa { }
namespace PribeZa.Tool { }
namespace PribeZa.DesignPattern { }
namespace PribeZa.EventSys { }
namespace Assets.Scripts.Game { }
namespace HttpUtils { }
namespace Sfs2X { }
namespace Sfs2X.Core { }
namespace Sfs2X.Entities { }
namespace Sfs2X.Entities.Data { }
namespace Sfs2X.Entities.Invitation { }
namespace Sfs2X.Logging { }
namespace Sfs2X.Requests { }
namespace Sfs2X.Util { }
namespace UnityEngine.Networking { }
