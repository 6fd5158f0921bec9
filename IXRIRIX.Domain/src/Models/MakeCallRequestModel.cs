/*
 * Carries the number to dial for a make-call request.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Domain.Models
{
    [Serializable]
    public class MakeCallRequestModel
    {
        public MakeCallRequestModel(string tel)
        {
            Tel = tel;
        }

        public string Tel { get; }
    }
}
