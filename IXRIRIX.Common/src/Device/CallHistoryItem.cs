using System;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;

namespace IXRIRIX.Common.Device
{
  /// <summary>
  /// Model für ein Anruf.
  /// </summary>
  public class CallHistoryItem
  {
    /// <summary>
    /// Initialisiert eine neue Instanz der <see cref="CallHistoryItem"/> Klasse.
    /// </summary>
    /// <param name="parent">Instanz des Client.</param>
    /// <param name="id">Auftra­ggeber-ID des Anrufs.</param>
    public CallHistoryItem(ICallHistoryFeature parent, string id)
    {
      // Parent and Id are fixed, while every call detail below stays publicly settable and keeps
      // its default until filled in.
      Parent = parent;
      // Id is not checked, so a null or repeated id is accepted.
      Id = id;
    }

    /// <summary>
    /// Übergeordnete <see cref="ICallHistoryFeature"/> Instanz.
    /// </summary>
    public ICallHistoryFeature Parent { get; }

    /// <summary>
    /// Auftra­ggeber-ID des Anrufs.
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// Startzeitpunkt als UTC.
    /// </summary>
    public DateTime StartTimeUtc { get; set; }

    /// <summary>
    /// Dauer des Anrufs.
    /// </summary>
    public TimeSpan Duration { get; set; }

    /// <summary>
    /// Flag, ob der Anruf angenommen wurde.
    /// </summary>
    public bool IsAnswered { get; set; }

    /// <summary>
    /// Richtung des Anrufs.
    /// </summary>
    public CallDirection Direction { get; set; }
   
    /// <summary>
    /// Flag, ob der Anruf extern ist.
    /// </summary>
    public bool IsExternal { get; set; }

    /// <summary>
    /// Anrufenden-Kontakt.
    /// </summary>
    public Contact CallerContact { get; set; }

    /// <summary>
    /// Angerufenen-Kontakt.
    /// </summary>
    public Contact CalledContact { get; set; }
  }
}
