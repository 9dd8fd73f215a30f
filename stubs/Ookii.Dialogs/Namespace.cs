// Stand-in for the Ookii.Dialogs package: TareV2 imports the namespace and uses nothing of it.
namespace Ookii.Dialogs
{
}
