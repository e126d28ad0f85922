/*
 * Several seat releases sent in one request, each as a NhaVeInput in ListVe.
 */
using System.Collections.Generic;

namespace GarsaTec.Common.Dto
{
    public class NhaVeListInput
    {
        public List<NhaVeInput> ListVe { get; set; }
    }
}
