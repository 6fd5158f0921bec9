/*
 * Carries one call event as posted to the receiver. It is serialised with snake_case names, except
 * Command, which is written as "cmd". The addin keeps one instance per call id, and Update merges
 * later events into it and reports whether anything worth sending changed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CrmAddin.ZalraTor.ZalraTorApi
{
	[JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
	internal class ZalraTorEvent
	{
		[JsonProperty("cmd")]
		public string Command { get; set; }
		public string Uuid { get; set; }
		public string SessionId { get; set; }
		public string PartyId { get; set; }
		public string CallType { get; set; }
		public string CallStat { get; set; }

		public string FromType { get; set; }
		public string From { get; set; }
		public string FromNumber { get; set; }
		public string FromName { get; set; }

		public string ToType { get; set; }
		public string To { get; set; }
		public string ToNumber { get; set; }
		public string ToName { get; set; }

		public string Start { get; set; }
		public override string ToString() => Command + "\t" + Uuid + "/" + SessionId + "/" + PartyId + " @ " + Start + "\t" + CallType + "\t" + CallStat + "\t" + FromType + " " + From + "/" + FromNumber + "/" + FromName + " -> " + ToType + " " + To + "/" + ToNumber + "/" + ToName;


		/// <summary>
		/// Copies differing fields from newValues and returns true if any differed. Command, Uuid
		/// and SessionId are never touched, so the stored command and ids stay as first set.
		/// </summary>
		internal bool Update(ZalraTorEvent newValues)
		{
			var changed = false;

			if (PartyId != newValues.PartyId)
			{
				PartyId = newValues.PartyId;
				changed = true;
			}

			if (CallType != newValues.CallType)
			{
				CallType = newValues.CallType;
				changed = true;
			}

			if (CallStat != newValues.CallStat)
			{
				CallStat = newValues.CallStat;
				changed = true;
			}

			if (FromType != newValues.FromType)
			{
				FromType = newValues.FromType;
				changed = true;
			}

			// From, FromNumber, To and ToNumber are filled only while empty, so the first
			// non-empty value sticks. Example: a stored From of "+441234" and a new From of ""
			// leave From as is and report no change for it.
			if (string.IsNullOrEmpty(From) && From != newValues.From)
			{
				From = newValues.From;
				changed = true;
			}

			if (string.IsNullOrEmpty(FromNumber) && FromNumber != newValues.FromNumber)
			{
				FromNumber = newValues.FromNumber;
				changed = true;
			}

			if (FromName != newValues.FromName)
			{
				FromName = newValues.FromName;
				changed = true;
			}


			if (ToType != newValues.ToType)
			{
				ToType = newValues.ToType;
				changed = true;
			}

			if (string.IsNullOrEmpty(To) && To != newValues.To)
			{
				To = newValues.To;
				changed = true;
			}

			if (string.IsNullOrEmpty(ToNumber) && ToNumber != newValues.ToNumber)
			{
				ToNumber = newValues.ToNumber;
				changed = true;
			}

			if (ToName != newValues.ToName)
			{
				ToName = newValues.ToName;
				changed = true;
			}

			if (Start != newValues.Start)
			{
				Start = newValues.Start;
				changed = true;
			}

			return changed;
		}
	}
}
