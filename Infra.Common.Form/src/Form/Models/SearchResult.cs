/*
 * Display model for one search hit: plain fields plus read-only properties that format them for
 * showing. ShowIcon prefers an explicit Icon and otherwise picks a resource name from ResultType.
 */
namespace Infra.Common.Form.Models
{
    public class SearchResult
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public SearchResultTypes ResultType { get; set; }
        public string Icon { get; set; }

        public System.DateTime CreateDate { get; set; }

        public string CreateBy { get; set; }

        /// <summary>
        /// ID Thao tác: Mở tin nhắn để biết chi tiết, mở chi phí, mở kế hoach
        /// </summary>
        public int RefID { get; set; }

        /// <summary>
        /// 24-hour HH, so morning and evening times print apart.
        /// </summary>
        public string DateString
        {
            get
            {
                return CreateDate.ToString("dd/MM HH:mm");
            }
        }
        public string DetailDescription
        {
            get
            {
                // A null CreateBy or Description concatenates as empty text, so a missing author
                // yields ": " followed by the description.
                return CreateBy + ": " + Description;
            }
        }
        public string ShowIcon
        {
            get
            {
                // When Icon is empty, any ResultType other than Chat, ChiPhi or KeHoach yields "".
                if(string.IsNullOrEmpty(Icon))
                {
                    switch (ResultType)
                    {
                        case SearchResultTypes.Chat:
                            return "ic_search_result_chat";
                        case SearchResultTypes.ChiPhi:
                            return "ic_money";
                        case SearchResultTypes.KeHoach:
                            return "ic_search_result_plan";
                    }
                    return "";
                }
                return Icon;
            }
        }
    }
}
