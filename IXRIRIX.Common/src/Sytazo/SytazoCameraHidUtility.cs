/*
 * Reads the current, minimum, maximum, step and default values of one camera property, sending one
 * control request for each value flag the caller set.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Threading.Tasks;
using UC.Model;

namespace IXRIRIX.Common.Sytazo;

public partial class SytazoCameraHidUtility
{
    /// <summary>
    /// 获取属性值
    /// </summary>
    /// <param name="hidPath"></param>
    /// <param name="flags"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    /// <exception cref="IOException"></exception>
    private static async Task<UvcValues> GetUvcValuesAsync(string hidPath, UvcValueFlags flags, UvcValueCommand command)
    {
        var values = new UvcValues();
        // Each flag set in flags costs a full request and device open. Values that were not
        // requested stay at their UvcValues defaults.
        foreach (var pair in UvcValueFlagTypeMapping)
        {
            if (flags.HasFlag(pair.Key))
            {
                await HidControlRequestAsync(
                    hidPath, command.MainCmd, command.SubCmd, new Memory<byte>([(byte)pair.Value.ValueType]),
                    command.AckMainCmd, command.AckSubCmd, data =>
                    {
                        if (data.Length < command.DataLength) throw new IOException($"Get {command.Description} {pair.Value.Description} data length invalid");
                        var ackValueType = (UvcValueType)data.Span[0];
                        // A reply that echoes a different value type is treated as stale:
                        // HidNeedRetryException makes the read loop take the next report.
                        if (ackValueType != pair.Value.ValueType) throw new HidNeedRetryException($"Get {command.Description} {pair.Value.Description} data type invalid");
                        var dataSpan = data.Span[1..];
                        var result = 0;
                        // The five-byte format reads a 32-bit value from bytes 1 to 4. Otherwise a
                        // 16-bit value from bytes 1 and 2 is sign-extended, so F6 FF gives -10.
                        if (command.DataLength == 5)
                            result = BinaryPrimitives.ReadInt32LittleEndian(dataSpan);
                        else result = BinaryPrimitives.ReadInt16LittleEndian(dataSpan);

                        if (ackValueType == UvcValueType.CurrentValue)
                            values.CurrentValue = result;
                        else if (ackValueType == UvcValueType.MinValue)
                            values.MinValue = result;
                        else if (ackValueType == UvcValueType.MaxValue)
                            values.MaxValue = result;
                        else if (ackValueType == UvcValueType.Step)
                            values.Step = result;
                        else if (ackValueType == UvcValueType.DefaultValue)
                            values.DefaultValue = result;
                    });
            }
        }
        return values;
    }
}
