/*
 * Holds a notification type and an optional item id, which default to false and -1 until set.
 */
using Newtonsoft.Json;

namespace Infra.Common.Form.Models
{
    public class FirebaseNotificationData
    {
        public string Notify_Type;
        public bool Has_Notify_Item_ID = false;
        public int Notify_Item_ID = -1;
    }
}
