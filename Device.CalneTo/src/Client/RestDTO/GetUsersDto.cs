using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Device.CalneTo.Client.RestDTO
{
    // A response whose content no caller reads.
    public class GetUsersDto
    {
    }
}
