/*
 * Kinds of entity a DeleteRequest can name; Attachment is the only one.
 */
using System;
namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public enum EntityType
    {
        Attachment
    }
}
