// Namespaces the first commit imports that hold no types.
namespace Services {}
namespace Configuration {}
namespace Db {}
namespace HUD {}
namespace TellaDor.Screens {}
namespace TellaDorExamenHabilitacion {}
