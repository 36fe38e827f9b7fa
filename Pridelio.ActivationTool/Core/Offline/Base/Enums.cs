// The request processes import this namespace and use nothing from it; it holds no type.
namespace Pridelio.ActivationTool.Core.Offline.Base.Enums
{
}
