/*
 * Keeps one past search entry and splits its text around a keyword. Setting SearchText also stores
 * an accent-free copy made by RemoveUnicode. Search looks for the keyword's accent-free form in
 * that copy and slices the original text into SearchText1, 2 and 3. The split parts and
 * DetailDescription are marked JsonIgnore, and the private copy is a plain field.
 */
using Infra.Common.Form.Helpers;
using Newtonsoft.Json;

namespace Infra.Common.Form.Models
{
    public class SearchRecomment
    {
        private string _SearchText;
        private string SearchTextNonUnicode;

        public string SearchText
        {
            get { return _SearchText; }
            set
            {
                // This setter is the only place the accent-free copy is refreshed, so Search with
                // a non-empty keyword needs SearchText set first.
                _SearchText = value;

                //Chuẩn in hóa unicode
                SearchTextNonUnicode = this._SearchText.RemoveUnicode();
            }
        }
        public int NumberResult { get; set; }
        public System.DateTime SearchTime { get; set; }

        [JsonIgnore]
        public string DetailDescription
        {
            get {
                // HH is the 24-hour clock, so 09:00 and 21:00 print apart.
                return $"Ngày: {SearchTime.ToString("dd/MM HH:mm")}" + "=> SL: " + NumberResult + " kết quả";
            }
        }

        public bool Search(string keyword)
        {
            // An empty or whitespace-only keyword counts as a match and leaves the whole text in
            // SearchText1.
            if (string.IsNullOrEmpty(keyword) || keyword?.Trim() == "")
            {
                SearchText1 = SearchText;
                SearchText2 = "";
                SearchText3 = "";
                return true;
            }
            // The index comes from the accent-free copy but cuts the original text, using
            // keyword.Length as the middle width. Example: index 3, keyword length 3 and a
            // 6-character text give parts [0,3) and [3,6), and a third part of length 6 - 3 - 3 =
            // 0, so SearchText3 is "".
            int index = SearchTextNonUnicode.IndexOf(keyword.RemoveUnicode(), 0);
            if (index >= 0)
            {
                SearchText1 = SearchText.Substring(0, index);
                SearchText2 = SearchText.Substring(index, keyword.Length);
                SearchText3 = SearchText.Substring(index + keyword.Length, SearchText.Length - index - keyword.Length);
                return true;
            }
            else
            {
                SearchText1 = SearchText;
                SearchText2 = "";
                SearchText3 = "";
                return false;


            }
        }


        [JsonIgnore]
        public string SearchText1 { get; set; }
        [JsonIgnore]
        public string SearchText2 { get; set; }
        [JsonIgnore]
        public string SearchText3 { get; set; }

    }
}
