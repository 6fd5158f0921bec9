/*
 * Serializes commands exchanged over pipes as JSON and turns incoming JSON back into the matching
 * DTO type. The 'id' field holds the command name, and the static map ties each name to a concrete
 * DTO type. Unpack reads that name and deserializes the whole object into the mapped type. Pack
 * writes the current instance with shared settings that keep null values and write enums as names.
 * The static constructor builds the map and finishes the settings before any member is used.
 */
#region

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

#endregion

namespace IXRIRIX.Common.Extensibility.Pipes.DTO;

public class CommandDto
{
  /// <summary>
  /// Keyed by the command name carried in 'id'; a name missing from this map makes Unpack return
  /// null rather than fail.
  /// </summary>
  private static readonly Dictionary<string, Type> CommandsMap;

  public const string HookStateChangedResponse = "HookStateChanged";
  public const string DndChangedResponse = "DndChanged";
  public const string MakeCallRequest = "MakeCall";
  public const string MakeCallThroughUiEvent = "MakeCallThroughUi";
  public const string ShowViewRequest = "ShowView";
  public const string CallActionRequest = "CallAction";
  public const string RegisterApiAddressRequest = "RegisterApiAddress";
  public const string TestResponse = "Test";
  public const string CallsResponse = "Calls";

  [JsonProperty("id")] public string Id { get; set; }

  /// <summary>
  /// Shared by every Pack call; the static constructor adds the enum converter to this instance
  /// after it is created.
  /// </summary>
  internal static JsonSerializerSettings SerializerSettings { get; } = new JsonSerializerSettings
  {
    NullValueHandling = NullValueHandling.Include
  };

  static CommandDto()
  {
    CommandsMap = new Dictionary<string, Type>
    {
      { MakeCallRequest, typeof(MakeCallRequestDto) },
      { MakeCallThroughUiEvent, typeof(MakeCallThroughUiDto) },
      { ShowViewRequest, typeof(ShowViewRequestDto) },
      { RegisterApiAddressRequest, typeof(RegisterApiAddressRequestDto) },
      { CallActionRequest, typeof(CallActionRequestDto) },
      { TestResponse, typeof(TestResponseDto) },
      { CallsResponse, typeof(CallsResponseDto) },
      { HookStateChangedResponse, typeof(HookStateChangedResponseDto) },
      { DndChangedResponse, typeof(DndChangedResponseDto) }
    };

    // Serializer configurations apply to every thread simultaneously.
    // The [JsonConverter(typeof(StringEnumConverter))] attribute would do the same.
    SerializerSettings.Converters.Add(new StringEnumConverter());
  }

  public CommandDto(string id)
  {
    Id = id;
  }

  public static CommandDto Unpack(JObject obj)
  {
    // Only the 'id' is mandatory in the payload
    var id = obj.Value<string>("id");

    // Example: an object whose id is "MakeCall" maps to MakeCallRequestDto, while an unknown id
    // maps to no type.
    var type = CommandsMap.GetValueOrDefault(id);
    if (type == null)
    {
      return null;
    }

    // The full object is deserialized, not just the id, so the subtype's own fields are filled
    // from the same payload.
    return (CommandDto)obj.ToObject(type);
  }

  public string Pack(bool pretty = false) =>
    JsonConvert.SerializeObject(this, pretty ? Formatting.Indented : Formatting.None, SerializerSettings);
}
