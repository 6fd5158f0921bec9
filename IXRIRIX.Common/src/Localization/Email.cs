/*
 * Declares an empty class with only a parameterless constructor.
 */
using System.Security.Cryptography;

namespace IXRIRIX.Common.Localization;

public class Email
{
    public Email()
    {
        
    }
}
