/*
 * Wraps a list of error messages read from a JSON key with an empty name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Infra.Common.Form.Models
{
    public class ModelState
    {
        [JsonProperty("")]
        public List<string> Errors { get; set; }
    }
}
