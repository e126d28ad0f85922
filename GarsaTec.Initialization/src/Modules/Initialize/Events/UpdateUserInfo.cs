/*
 * Two Prism events, each carrying a BackGrndMsg, raised by StaffProfileService.
 */
using Infra.Common.Events;
using Prism.Events;

namespace Modules.Initialize.Events
{
    public class UpdateUserInfo : PubSubEvent<BackGrndMsg> { }

    public class UpdateUserAvatar : PubSubEvent<BackGrndMsg> { }
}
