/*
 * Maps a JSON object whose keys are snake_case, such as verified_email and given_name, onto
 * PascalCase properties through the JsonProperty names. A key missing from the JSON leaves its
 * string property null, or VerifiedEmail false.
 */
using Newtonsoft.Json;

namespace Infra.Common.Form.Models
{
    [JsonObject]
    public class UserGmail
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }
    }
}
