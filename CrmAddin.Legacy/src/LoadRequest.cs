/*
 * Field-less serializable Request subtype; only its type conveys meaning.
 */
using System;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class LoadRequest : Request
    { }
}
