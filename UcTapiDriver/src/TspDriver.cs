/*
 * Implements a TAPI telephony service provider as a set of static entry points.
 * TSPI_providerEnumDevices, TSPI_providerInit and TSPI_lineOpen store the provider handle, the
 * completion callback, and the line handle with its event callback in static fields that later
 * calls rely on. The capability and status queries fill structures sized by the caller: each
 * checks the caller's buffer size, then appends UTF-16 strings after the fixed part through
 * AddNextData. Dialing is the only real action. TSPI_lineMakeCall cleans the number and sends a
 * "Dial:" command through the event callback, TUISPI_providerGenericDialog starts that command as
 * a process, and a pool thread replays a fixed sequence of call-state events. Most other entry
 * points only log and return a fixed code, and every step is appended to tapi.log in the temp
 * folder under one lock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Policy;
using System.Text;
using System.Threading;
using Tapi;

namespace UcTapiDriver {
	/// <summary>
	/// All members are static, so a single set of stored handles and callbacks is shared by every
	/// call and by the worker thread.
	/// </summary>
	public class TspDriver {

		/// <summary>
		/// Message code passed to FnEventProc for every call-state event that MakeCallAsync sends.
		/// </summary>
		private const uint LINE_CALLSTATE = 2;

		/// <summary>
		/// Set by TSPI_providerInit; TSPI_lineMakeCall invokes it, so dialing before init throws
		/// NullReferenceException.
		/// </summary>
		private static Tapi.AsyncCompletion_Delegate FnCompletionProc;
		/// <summary>
		/// Set by TSPI_lineOpen and used both for call-state events and, with HProvider, by
		/// SendCommandToDialog; only the most recent open is kept, and the static reference keeps
		/// the delegate reachable for the worker thread.
		/// </summary>
		private static Tapi.LineEvent_Delegate FnEventProc;

		/// <summary>
		/// TAPI's handle for the open line, stored by TSPI_lineOpen and passed back with each
		/// call-state event.
		/// </summary>
		private static nint HtLine;
		/// <summary>
		/// Provider handle from TSPI_providerEnumDevices; SendCommandToDialog sends its dialog
		/// request on this handle.
		/// </summary>
		private static nint HProvider;
		/// <summary>
		/// Serializes log appends, since the TAPI calling thread and the MakeCallAsync pool thread
		/// write to the same file.
		/// </summary>
		private static object fileLock = new object();

		/// <summary>
		/// Appends one line ending in " \n\r" to tapi.log; by the convention used throughout, "+"
		/// marks entry, "-" marks exit and "#" marks a stub that only logs.
		/// </summary>
		private static void DebugOutput(string v) {
			lock (fileLock) {
				File.AppendAllText(Path.Combine(Path.GetTempPath(), "tapi.log"), v + " \n\r");
			}
		}

		/// <summary>
		/// Logs the failing step with the code in hex and returns the same code, so callers can
		/// write return ErrorOutput(...); a negative code prints as eight hex digits, for example
		/// -1 as FFFFFFFF.
		/// </summary>
		private static int ErrorOutput(string v, int ret) {

			lock (fileLock) {
				File.AppendAllText(Path.Combine(Path.GetTempPath(), "tapi.log"), "Error: " + v + " = " + ret.ToString("X") + " \n\r");
				return ret;
			}

		}

		/// <summary>
		/// Stubs like this one log and return a fixed code without reading or writing any of their
		/// pointer arguments.
		/// </summary>
		public unsafe static int TSPI_lineAccept(uint dwRequestID, uint* hCall, void* lpsUserUserInfo, uint dwSize) {
			DebugOutput("#TSPI_lineAccept()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineAddToConference(uint dwRequestID, uint* hConfCall, uint* hConsultCall) {
			DebugOutput("#TSPI_lineAddToConference()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Returns success at once; no call state changes and no event is raised for the call.
		/// </summary>
		public unsafe static int TSPI_lineAnswer(uint dwRequestID, uint* hCall, void* lpsUserUserInfo, uint dwSize) {
			DebugOutput("#TSPI_lineAnswer()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineBlindTransfer(uint dwRequestID, uint* hCall, void* lpszDestAddress, uint dwCountryCode) {
			DebugOutput("#TSPI_lineBlindTransfer()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Leaves HtLine and FnEventProc as they are, so they keep the values from the last open.
		/// </summary>
		public unsafe static int TSPI_lineClose(uint* hLine) {
			DebugOutput("#TSPI_lineClose()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineCloseCall(uint* hdCall) {
			DebugOutput("#TSPI_lineCloseCall()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineCompleteCall(uint dwRequestID, uint* hCall, void* lpdwCompletionID, uint dwCompletionMode, uint dwMessageID) {
			DebugOutput("#TSPI_lineCompleteCall()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineCompleteTransfer(uint dwRequestID, uint* hCall, uint* hConsultCall, uint* lphConfCall, uint dwTransferMode) {
			DebugOutput("#TSPI_lineCompleteTransfer()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineConditionalMediaDetection(uint* hdLine, uint dwMediaModes, void* lpCallParams) {
			DebugOutput("#TSPI_lineConditionalMediaDetection()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineDevSpecific(uint dwRequestID, uint* hLine, uint dwAddressID, uint* hCall, void* lpParams, uint dwSize) {
			DebugOutput("#TSPI_lineDevSpecific()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineDial(uint dwRequestID, uint* hCall, void* lpszDestAddress, uint dwCountryCode) {
			DebugOutput("#TSPI_lineDial()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineDrop(uint dwRequestID, uint* hCall, void* lpsUserUserInfo, uint dwSize) {
			DebugOutput("#TSPI_lineDrop()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineForward(uint dwRequestID, uint* hLine, uint bAllAddresses, uint dwAddressID, void* lpForwardList, uint dwNumRingsNoAnswer, void* lphConsultCall, void* lpCallParams) {
			DebugOutput("#TSPI_lineForward()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineGenerateDigits(uint* hCall, uint dwEndToEndID, uint dwDigitMode, void* lpszDigits, uint dwDuration) {
			DebugOutput("#TSPI_lineGenerateDigits()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Fills LINEADDRESSCAPS for the single address. The caller's dwTotalSize, the first DWORD,
		/// decides the outcome. Under 228 bytes is an error. Under the marshalled struct size, only
		/// dwNeededSize at offset 4 is written and success is returned so the caller can retry with
		/// a bigger buffer. Otherwise the whole struct is read, updated and written back.
		/// </summary>
		public unsafe static int TSPI_lineGetAddressCaps(uint dwDeviceID, uint dwAddressID, uint dwAPIVersion, uint dwExtVersion, void* lpAddressCaps) {
			DebugOutput("+TSPI_lineGetAddressCaps()");

			int offset = 0;
			int size = 0;
			string theNumber = "-"; // Use a char that is stripped from the phone number lookup

			IntPtr ptr = new IntPtr(lpAddressCaps);
			// The size is read directly from the first DWORD, so the checks below run before the
			// full structure is read.
			int totalSize = Marshal.ReadInt32(ptr);

			if (totalSize < 228) {
				return ErrorOutput("-TSPI_lineGetAddressCaps()", (int)LINEERR.STRUCTURETOOSMALL);
			}

			int neededSize = Marshal.SizeOf<LINEADDRESSCAPS>();
			if (totalSize < neededSize) {
				// Writes only dwNeededSize; the rest of the buffer stays exactly as the caller
				// passed it.
				Marshal.WriteInt32(ptr, 4, neededSize);
				DebugOutput("-TSPI_lineGetAddressCaps(NeededSize)");
				return unchecked((int)Tapi.LINEERR.NONE);
			}

			// Reading the caller's struct first keeps fields this method doesn't set, such as
			// dwTotalSize, when the whole struct is written back.
			Tapi.LINEADDRESSCAPS addressCaps = Marshal.PtrToStructure<Tapi.LINEADDRESSCAPS>(ptr);
			addressCaps.dwNeededSize = neededSize;

			addressCaps.dwAddressSharing = LINEADDRESSSHARING.PRIVATE;
			addressCaps.dwCallInfoStates = LINECALLINFOSTATE.APPSPECIFIC
											| LINECALLINFOSTATE.CALLEDID
											| LINECALLINFOSTATE.CALLERID
											| LINECALLINFOSTATE.CALLID
											| LINECALLINFOSTATE.MEDIAMODE
											| LINECALLINFOSTATE.NUMMONITORS
											| LINECALLINFOSTATE.NUMOWNERDECR
											| LINECALLINFOSTATE.NUMOWNERINCR;
			addressCaps.dwCallerIDFlags = LINECALLPARTYID.NAME
										| LINECALLPARTYID.ADDRESS;
			addressCaps.dwCalledIDFlags = LINECALLPARTYID.NAME
										| LINECALLPARTYID.ADDRESS;
			addressCaps.dwCallStates = LINECALLSTATE.IDLE
										| LINECALLSTATE.OFFERING
										| LINECALLSTATE.ACCEPTED
										| LINECALLSTATE.DIALTONE
										| LINECALLSTATE.DIALING
										| LINECALLSTATE.CONNECTED
										| LINECALLSTATE.PROCEEDING
										| LINECALLSTATE.DISCONNECTED
										| LINECALLSTATE.UNKNOWN;
			addressCaps.dwDisconnectModes = LINEDISCONNECTMODE.NORMAL
											| LINEDISCONNECTMODE.BUSY
											| LINEDISCONNECTMODE.BLOCKED;
			addressCaps.dwMaxNumActiveCalls = 10;
			addressCaps.dwMaxNumOnHoldCalls = 10;
			addressCaps.dwMaxNumOnHoldPendingCalls = 1;
			addressCaps.dwMaxNumConference = 1;
			addressCaps.dwAddrCapFlags = LINEADDRCAPFLAGS.DIALED | LINEADDRCAPFLAGS.ORIGOFFHOOK;
			addressCaps.dwCallFeatures = LINECALLFEATURE.ANSWER
											| LINECALLFEATURE.BLINDTRANSFER
											| LINECALLFEATURE.COMPLETETRANSF
											| LINECALLFEATURE.DIAL
											| LINECALLFEATURE.DROP
											| LINECALLFEATURE.GENERATEDIGITS
											| LINECALLFEATURE.HOLD
											| LINECALLFEATURE.MONITORDIGITS
											| LINECALLFEATURE.REDIRECT
											| LINECALLFEATURE.SETUPCONF
											| LINECALLFEATURE.SETUPTRANSFER
											| LINECALLFEATURE.SWAPHOLD
											| LINECALLFEATURE.UNHOLD;

			addressCaps.dwAddressFeatures = LINEADDRFEATURE.FORWARD
											| LINEADDRFEATURE.MAKECALL
											| LINEADDRFEATURE.PICKUP;

			// The address string goes into Data only when the buffer exceeds 252 bytes. Example:
			// "-" is 2 UTF-16 bytes, so AddNextData returns 0, dwAddressOffset becomes 228,
			// dwAddressSize becomes 2 and offset becomes 2.
			if (totalSize > 252) {
				addressCaps.dwAddressOffset = AddNextData(ref addressCaps.Data, ref offset, ref size, theNumber) + 228;
				addressCaps.dwAddressSize = size;
			}

			// The used size counts the 228-byte fixed part plus the appended bytes: 230 with the
			// address, 228 without; dwNeededSize is then overwritten with that same figure.
			addressCaps.dwUsedSize = (228) + offset;
			addressCaps.dwNeededSize = addressCaps.dwUsedSize;

			// fDeleteOld is false, so the old contents of the caller's buffer are not freed as if
			// they were marshalled data.
			Marshal.StructureToPtr(addressCaps, new System.IntPtr(lpAddressCaps), false);

			DebugOutput("-TSPI_lineGetAddressCaps()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}


		public unsafe static int TSPI_lineGetAddressID(uint* hdLine, uint* lpdwAddressID, uint dwAddressMode, void* lpsAddress, uint dwSize) {
			DebugOutput("#TSPI_lineGetAddressID()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Unlike the caps queries, a buffer smaller than the marshalled LINEADDRESSSTATUS gets
		/// STRUCTURETOOSMALL instead of a needed-size answer. It reports zero active and held calls
		/// whatever calls were made, and sets used and needed size to 64.
		/// </summary>
		public unsafe static int TSPI_lineGetAddressStatus(uint* hLine, uint dwAddressID, void* lpAddressStatus) {
			DebugOutput("+TSPI_lineGetAddressStatus()");

			IntPtr ptr = new IntPtr(lpAddressStatus);
			int totalSize = Marshal.ReadInt32(ptr);

			Tapi.LINEADDRESSSTATUS addressStatus = Marshal.PtrToStructure<Tapi.LINEADDRESSSTATUS>(ptr);
			addressStatus.dwNeededSize = Marshal.SizeOf<LINEADDRESSSTATUS>(addressStatus);

			if (Marshal.SizeOf<LINEADDRESSSTATUS>(addressStatus) > totalSize) {
				return ErrorOutput("-TSPI_lineGetAddressStatus()", (int)LINEERR.STRUCTURETOOSMALL);
			}

			string collectInfoDest = "";
			bool diverted = false;

			addressStatus.dwNumActiveCalls = 0;
			addressStatus.dwNumOnHoldCalls = 0;
			addressStatus.dwAddressFeatures = LINEADDRFEATURE.FORWARD | LINEADDRFEATURE.MAKECALL | LINEADDRFEATURE.PICKUP;

			addressStatus.dwUsedSize = 64;
			addressStatus.dwNeededSize = addressStatus.dwUsedSize;

			if (collectInfoDest.Length > 0) {
				addressStatus.dwForwardNumEntries = 1;
				addressStatus.dwForwardSize = 32;
				addressStatus.dwForwardOffset = 64;
				addressStatus.dwForwardMode = LINEFORWARDMODE.UNCOND;
			}

			if (diverted) {
				addressStatus.dwForwardNumEntries = 1;
				addressStatus.dwForwardSize = 32;
				addressStatus.dwForwardOffset = 64;
				addressStatus.dwForwardMode = LINEFORWARDMODE.UNCOND;
			}

			addressStatus.dwUsedSize = 64;
			addressStatus.dwNeededSize = addressStatus.dwUsedSize;
			// Restores dwTotalSize from the value read first, so the write-back keeps the caller's
			// buffer size.
			addressStatus.dwTotalSize = totalSize;

			Marshal.StructureToPtr(addressStatus, new IntPtr(lpAddressStatus), false);

			DebugOutput("-TSPI_lineGetAddressStatus()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Reports OPERATIONUNAVAIL and writes nothing to lpdwAddressID.
		/// </summary>
		public unsafe static int TSPI_lineGetCallAddressID(uint* hdCall, uint* lpdwAddressID) {
			DebugOutput("#TSPI_lineGetCallAddressID()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Returns success without writing anything to lpCallInfo; TSPI_lineGetCallStatus below
		/// behaves the same for its buffer.
		/// </summary>
		public unsafe static int TSPI_lineGetCallInfo(uint* hCall, void* lpCallInfo) {
			DebugOutput("#TSPI_lineGetCallInfo()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineGetCallStatus(uint* hCall, void* lpCallStatus) {
			DebugOutput("#TSPI_lineGetCallStatus()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Fills LINEDEVCAPS for the one line, using the same three-way size handling as
		/// TSPI_lineGetAddressCaps but with 252 as the fixed-part size.
		/// </summary>
		public unsafe static int TSPI_lineGetDevCaps(uint dwDeviceID,
														uint dwAPIVersion,
														uint dwExtVersion,
														void* lpLineDevCaps) {
			DebugOutput("+TSPI_lineGetDevCaps()");

			int offset = 0;
			int size = 0;
			// GetValue returns null if the key is missing and "" if only the value is missing;
			// both cases fall back to the default name below.
			string lineName = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\UC", "DisplayName", "") as string;
			string providerInfo = ("");
			string switchInfo = ("");

			nint ptr = new System.IntPtr(lpLineDevCaps);
			var ldc = Marshal.PtrToStructure<Tapi.LINEDEVCAPS>(ptr);
			// Unlike the other queries, the total size comes from the marshalled struct rather
			// than a direct ReadInt32.
			var totalSize = ldc.dwTotalSize;

			if (string.IsNullOrEmpty(lineName)) {
				lineName = ("Integrator Tapi Driver");
			}

			ldc.dwNeededSize = Marshal.SizeOf<LINEDEVCAPS>(ldc);
			DebugOutput($"TSPI_lineGetDevCaps({totalSize}, {ldc.dwNeededSize})");

			if (totalSize < 252) {
				return ErrorOutput("-TSPI_lineGetDevCaps(StructureTooSmall)", (int)LINEERR.STRUCTURETOOSMALL);
			}

			// Too small for the full struct but at least 252 bytes: only the needed size is
			// written and success is returned.
			if (totalSize < ldc.dwNeededSize) {
				Marshal.WriteInt32(ptr, 4, ldc.dwNeededSize);
				DebugOutput("-TSPI_lineGetDevCaps(NeededSize)");
				return unchecked((int)Tapi.LINEERR.NONE);
			}

			DebugOutput($"Total: {totalSize}, ldc.total: {ldc.dwTotalSize}");

			ldc.dwPermanentLineID = 0x01000001; //Must be set
			ldc.dwStringFormat = LINESTRINGFORMAT.ASCII | LINESTRINGFORMAT.UNICODE;
			ldc.dwAddressModes = LINEADDRESSMODE.ADDRESSID | LINEADDRESSMODE.PHONENUMBER;
			ldc.dwBearerModes = LINEBEARERMODE.VOICE;
			ldc.dwMediaModes = LINEMEDIAMODE.INTERACTIVEVOICE;
			// One address, matching the count that TSPI_lineGetNumAddressIDs returns.
			ldc.dwNumAddresses = 1;
			ldc.dwDevCapFlags = 0; //No Lines can Conference
			ldc.dwMaxNumActiveCalls = 4;
			ldc.dwRingModes = 1;
			ldc.dwLineStates = LINEDEVSTATE.OPEN
								| LINEDEVSTATE.CLOSE
								| LINEDEVSTATE.REINIT
								| LINEDEVSTATE.TRANSLATECHANGE;

			ldc.dwLineFeatures = LINEFEATURE.MAKECALL;

			// Strings are appended back to back after the 252-byte fixed part. With the default
			// name (22 characters, 44 bytes), the name sits at 252 with size 44. The two empty
			// strings add no bytes, so provider info and switch info both get offset 296 and size
			// 0, and dwUsedSize becomes 296.
			if (totalSize > 252) {
				DebugOutput("TSPI_lineGetDevCaps:Adding additional data");

				ldc.dwLineNameOffset = AddNextData(ref ldc.Data, ref offset, ref size, lineName) + 252;
				ldc.dwLineNameSize = size;

				ldc.dwProviderInfoOffset = AddNextData(ref ldc.Data, ref offset, ref size, providerInfo) + 252;
				ldc.dwProviderInfoSize = size;

				ldc.dwSwitchInfoOffset = AddNextData(ref ldc.Data, ref offset, ref size, switchInfo) + 252;
				ldc.dwSwitchInfoSize = size;
			}

			// dwNeededSize keeps the marshalled size set earlier, while dwUsedSize counts only 252
			// plus the appended bytes.
			ldc.dwUsedSize = 252 + offset;
			DebugOutput($"TSPI_lineGetDevCaps:Used: {ldc.dwUsedSize}, Needed: {ldc.dwNeededSize}, Struct size: {Marshal.SizeOf<LINEDEVCAPS>(ldc)}");

			Marshal.StructureToPtr(ldc, new System.IntPtr(lpLineDevCaps), false);

			DebugOutput("-TSPI_lineGetDevCaps()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineGetDevConfig(uint dwDeviceID, void* lpDeviceConfig, void* lpszDeviceClass) {
			DebugOutput("#TSPI_lineGetDevConfig()");
			return (int)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Writes four zero DWORDs as the extension ID; the device and version arguments are
		/// ignored.
		/// </summary>
		public unsafe static int TSPI_lineGetExtensionID(uint dwDeviceID, uint dwTSPIVersion, void* lpExtensionID) {
			DebugOutput("+TSPI_lineGetExtensionID()");
			Tapi.lineExtensionId lineExt;
			lineExt.dwExtensionID0 = 0;
			lineExt.dwExtensionID1 = 0;
			lineExt.dwExtensionID2 = 0;
			lineExt.dwExtensionID3 = 0;

			Marshal.StructureToPtr(lineExt, ((IntPtr)lpExtensionID), false);
			DebugOutput("-TSPI_lineGetExtensionID()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Returns INIFILECORRUPT for every device class, so no device ID is ever supplied.
		/// </summary>
		public unsafe static int TSPI_lineGetID(uint* hdLine, uint dwAddressID, uint* hdCall, uint dwSelect, void* lpDeviceID, void* lpszDeviceClass, uint* hTargetProcess) {
			DebugOutput("#TSPI_lineGetID()");
			return unchecked((int)Tapi.LINEERR.INIFILECORRUPT);
		}

		/// <summary>
		/// Rejects a buffer smaller than the marshalled LINEDEVSTATUS. Otherwise it reports the
		/// line connected and in service with no calls and sets used and needed size to 176.
		/// </summary>
		public unsafe static int TSPI_lineGetLineDevStatus(uint* hLine, void* lpLineDevStatus) {
			DebugOutput("+TSPI_lineGetLineDevStatus()");

			IntPtr ptr = new IntPtr(lpLineDevStatus);
			int totalSize = Marshal.ReadInt32(ptr);

			Tapi.LINEDEVSTATUS linedevstatus = Marshal.PtrToStructure<Tapi.LINEDEVSTATUS>(ptr);
			linedevstatus.dwNeededSize = Marshal.SizeOf<LINEDEVSTATUS>(linedevstatus);

			if (Marshal.SizeOf<LINEDEVSTATUS>(linedevstatus) > totalSize) {
				return ErrorOutput("-TSPI_lineGetLineDevStatus()", (int)LINEERR.STRUCTURETOOSMALL);
			}

			linedevstatus.dwOpenMediaModes = LINEMEDIAMODE.INTERACTIVEVOICE;
			linedevstatus.dwNumActiveCalls = 0;
			linedevstatus.dwNumOnHoldCalls = 0;
			linedevstatus.dwLineFeatures = LINEFEATURE.FORWARD | LINEFEATURE.MAKECALL | LINEFEATURE.FORWARDDND;
			linedevstatus.dwDevStatusFlags =	LINEDEVSTATUSFLAGS.CONNECTED
												| LINEDEVSTATUSFLAGS.INSERVICE;
			linedevstatus.dwUsedSize = 176;
			linedevstatus.dwNeededSize = linedevstatus.dwUsedSize;
			linedevstatus.dwTotalSize = totalSize;

			Marshal.StructureToPtr(linedevstatus, new System.IntPtr(lpLineDevStatus), false);

			DebugOutput("-TSPI_lineGetLineDevStatus()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Always reports one address. Here the line handle is passed by value, unlike most other
		/// entry points.
		/// </summary>
		public unsafe static int TSPI_lineGetNumAddressIDs(uint hdLine, uint* lpdwNumAddressIDs) {
			DebugOutput("+TSPI_lineGetNumAddressIDs()");

			*lpdwNumAddressIDs = 1;
			
			DebugOutput("-TSPI_lineGetNumAddressIDs()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Describes one location with country code and country ID 44. String offsets are
		/// AddNextData positions plus 112. "My location" is 22 bytes at 112, and each following
		/// empty string adds nothing, so city code, access codes, toll list and cancel-call-waiting
		/// all point at 134 with size 0. dwUsedSize is 228 plus 22, which is 250.
		/// </summary>
		public unsafe static int TSPI_lineGetTranslateCaps(uint* hLineApp, uint dwAPIVersion, void* lpTranslateCaps) {
			DebugOutput("+TSPI_lineGetTranslateCaps()");

			int offset = 0;
			int size = 0;

			nint ptr = new System.IntPtr(lpTranslateCaps);
			int totalSize = Marshal.ReadInt32(ptr);

			Tapi.LINETRANSLATECAPS ttc = Marshal.PtrToStructure<Tapi.LINETRANSLATECAPS>(ptr);
			ttc.dwNeededSize = Marshal.SizeOf<LINETRANSLATECAPS>(ttc);

			if (Marshal.SizeOf<LINETRANSLATECAPS>(ttc) > totalSize) {
				return ErrorOutput("-TSPI_lineGetTranslateCaps()", (int)LINEERR.STRUCTURETOOSMALL);
			}

			ttc.dwNumLocations = 1;
			ttc.dwNumCards = 0;
			ttc.dwCurrentLocationID = 1;
			ttc.dwPermanentLocationID = 1;
			ttc.dwLocationNameOffset = AddNextData(ref ttc.Data, ref offset, ref size, "My location") + 112;
			ttc.dwLocationNameSize = size;
			ttc.dwCountryCode = 44;
			ttc.dwCityCodeOffset = AddNextData(ref ttc.Data, ref offset, ref size, "") + 112;
			ttc.dwCityCodeSize = size;
			ttc.dwLocalAccessCodeOffset = AddNextData(ref ttc.Data, ref offset, ref size, "") + 112;
			ttc.dwLocalAccessCodeSize = size;
			ttc.dwLongDistanceAccessCodeOffset = AddNextData(ref ttc.Data, ref offset, ref size, "") + 112;
			ttc.dwLongDistanceAccessCodeSize = size;
			ttc.dwTollPrefixListOffset = AddNextData(ref ttc.Data, ref offset, ref size, "") + 112;
			ttc.dwTollPrefixListSize = size;
			ttc.dwCountryID = 44;
			ttc.dwOptions = 0;
			ttc.dwCancelCallWaitingOffset = AddNextData(ref ttc.Data, ref offset, ref size, "") + 112;
			ttc.dwCancelCallWaitingSize = size;
			// The location list offset and size are fixed values and are not derived from the
			// strings appended above.
			ttc.dwLocationListOffset = 44;
			ttc.dwLocationListSize = 68;

			ttc.dwUsedSize = 228 + offset;
			ttc.dwNeededSize = ttc.dwUsedSize;
			ttc.dwTotalSize = totalSize;

			Marshal.StructureToPtr(ttc, new System.IntPtr(lpTranslateCaps), false);

			DebugOutput("-TSPI_lineGetTranslateCaps()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineHold(uint dwRequestID, uint* hCall) {
			DebugOutput("#TSPI_lineHold()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Handles an outgoing call. The request is completed synchronously through
		/// FnCompletionProc before returning, while the call-state progression runs later on a pool
		/// thread. TSPI_providerInit, TSPI_providerEnumDevices and TSPI_lineOpen must have run
		/// first to set FnCompletionProc, HProvider, FnEventProc and HtLine.
		/// </summary>
		public unsafe static int TSPI_lineMakeCall(uint dwRequestID, uint* hLine, uint* htCall, uint* lphCall, [MarshalAs(UnmanagedType.LPWStr)] string lpszDestAddress, uint dwCountryCode, void* lpCallParams) {
			DebugOutput($"+TSPI_lineMakeCall({(uint)htCall}, \"{lpszDestAddress}\")");

			// The TAPI call handle's pointer value, cast to uint, is also written to *lphCall as
			// the driver's call handle, and the same value goes to the worker so its events name
			// that call.
			uint callHandle = (uint)htCall;

			*lphCall = callHandle;

			// remove leading 'T' or 'P'
			if (lpszDestAddress.StartsWith("T") || lpszDestAddress.StartsWith("P"))
				lpszDestAddress = lpszDestAddress.Substring(1);

			// Example: "T 0123 456" becomes "0123456", and the command sent is "Dial:0123456".
			lpszDestAddress = lpszDestAddress.Replace(" ", string.Empty);
			// SendCommandToDialog always returns true, so the worker is always queued.
			if (SendCommandToDialog(dwRequestID, $"Dial:{lpszDestAddress}")) {
				// The request ID and handle are boxed as uint in an object array;
				// UnsafeQueueUserWorkItem does not flow the execution context to the worker.
				ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(MakeCallAsync), new object[] { dwRequestID, callHandle });
			}

			// Completes the asynchronous request with success immediately, before any call-state
			// event has been sent.
			FnCompletionProc.Invoke(dwRequestID, (uint)LINEERR.NONE);

			DebugOutput("-TSPI_lineMakeCall()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Replays dial tone, ringback, connected and idle for the call. The first event follows a
		/// 200 ms pause and each later step 500 ms, about 2.2 s in all, independent of anything
		/// else that happens to the call.
		/// </summary>
		private static void MakeCallAsync(object state) {
			DebugOutput($"+TSPI_lineMakeCall.Thread()");

			var param = (object[])state;
			uint dwRequestID = (uint)param[0];
			// Both values were boxed as uint, so each must be unboxed as uint before widening;
			// unboxing directly to nint would throw InvalidCastException.
			nint htCall = (nint)(uint)param[1];

			DebugOutput($"TSPI_lineMakeCall.Thread({dwRequestID},{htCall})");

			Thread.Sleep(200);

			// Each event carries the new state in the first parameter and ONHOOKPRIV in the third.
			FnEventProc(HtLine, htCall, LINE_CALLSTATE, (IntPtr)(uint)LINECALLSTATE.DIALTONE, IntPtr.Zero, new IntPtr(LINECALLDEVSPECIFIC.ONHOOKPRIV));
			Thread.Sleep(500);
			FnEventProc(HtLine, htCall, LINE_CALLSTATE, (IntPtr)(uint)LINECALLSTATE.RINGBACK, IntPtr.Zero, new IntPtr(LINECALLDEVSPECIFIC.ONHOOKPRIV));
			Thread.Sleep(500);
			FnEventProc(HtLine, htCall, LINE_CALLSTATE, (IntPtr)(uint)LINECALLSTATE.CONNECTED, IntPtr.Zero, new IntPtr(LINECALLDEVSPECIFIC.ONHOOKPRIV));
			Thread.Sleep(500);
			FnEventProc(HtLine, htCall, LINE_CALLSTATE, (IntPtr)(uint)LINECALLSTATE.IDLE, IntPtr.Zero, new IntPtr(LINECALLDEVSPECIFIC.ONHOOKPRIV));
			Thread.Sleep(500);

			DebugOutput($"-TSPI_lineMakeCall.Thread()");
		}

		// Send "command" string to TUISPI_providerGenericDialog() in the UI DLL
		private static unsafe bool SendCommandToDialog(uint dwRequestID, string command) {
			// Packs the command into a TUISPICREATEDIALOGINSTANCEPARAMS in unmanaged memory and
			// passes it through FnEventProc on HProvider with message 503, naming this assembly's
			// path as the UI DLL.
			Tapi.TUISPICREATEDIALOGINSTANCEPARAMS param = new();

			DebugOutput("+SendCommandToDialog()");
			string location = System.Reflection.Assembly.GetExecutingAssembly().Location;

			DebugOutput("SendCommandToDialog:FnEventProc(64)");

			var strAnsi = Marshal.StringToHGlobalAnsi(command);

			param.dwRequestID = dwRequestID;
			param.hdDlgInst = (int*)(uint)101;
			param.lpszUIDLLName = location;
			param.lpParams = command;
			// dwSize is the command's character count, which TUISPI_providerGenericDialog uses to
			// cut lpParams; for "Dial:0123" it is 9.
			param.dwSize = command.Length;
			// One unmanaged block holds the marshalled struct, is reused for the second send, and
			// is freed only after both FnEventProc calls have returned.
			var pvParams = Marshal.AllocHGlobal(Marshal.SizeOf(param));
			Marshal.StructureToPtr(param, pvParams, false);

			DebugOutput($"SendCommandToDialog:FnEventProc({dwRequestID}, \"{command}\")");

			DebugOutput($"SendCommandToDialog:FnEventProc({HProvider}, 64, {location}, {param.lpszUIDLLName}, {param.lpParams})");

			FnEventProc(HProvider, 0, 503, pvParams, 0, 0);
			// When running from an x64 folder, a second request names the same file in the x86
			// folder; for example ...\x64\drv.dll becomes ...\x86\drv.dll.
			if (location.Contains("\\x64\\")) {
				DebugOutput("SendCommandToDialog:FnEventProc(32)");
				location = location.Replace(@"\x64\", @"\x86\");
				param.lpszUIDLLName = location;
				param.lpParams = command;
				param.dwSize = command.Length;
				Marshal.StructureToPtr(param, pvParams, false);
				DebugOutput($"SendCommandToDialog:FnEventProc({dwRequestID}, \"{command}\")");
				DebugOutput($"SendCommandToDialog:FnEventProc({HProvider}, 32, {location}, {param.lpszUIDLLName}, {param.lpParams})");
				FnEventProc(HProvider, 0, 503, pvParams, 0, 0);
			}

			DebugOutput("-SendCommandToDialog:FnEventProc()");

			Marshal.FreeHGlobal(pvParams);
			Marshal.FreeHGlobal(strAnsi);
			DebugOutput("-SendCommandToDialog()");

			return true;
		}

		public unsafe static int TSPI_lineMonitorDigits(uint* hCall, uint dwDigitModes) {
			DebugOutput("#TSPI_lineMonitorDigits()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Accepts any offered range and writes one fixed version; dwLowVersion and dwHighVersion
		/// are never compared.
		/// </summary>
		public unsafe static long TSPI_lineNegotiateTSPIVersion(uint dwDeviceId, uint dwLowVersion,
			uint dwHighVersion, int* lpdwTspiVersion) {
			DebugOutput("+TSPI_lineNegotiateTSPIVersion()");
			*lpdwTspiVersion = 131073;
			DebugOutput("-TSPI_lineNegotiateTSPIVersion()");
			return (long)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Returns driver line handle 1 for every device and records TAPI's line handle and event
		/// callback in static fields; a second open replaces them.
		/// </summary>
		public unsafe static int TSPI_lineOpen(uint dwDeviceID, nint htLine, int* lphLine, uint dwTSPIVersion, Tapi.LineEvent_Delegate lpfnEventProc) {
			DebugOutput("+TSPI_lineOpen()");
			*lphLine = 1;

			HtLine = htLine;
			FnEventProc = lpfnEventProc;

			DebugOutput("-TSPI_lineOpen()");

			return unchecked((int)Tapi.LINEERR.NONE);
		}

		/// <summary>
		/// Builds a DRVLINE and uses its marshalled size for an unmanaged allocation. Success means
		/// AllocHGlobal returned a non-zero pointer; an exception from it is caught and the method
		/// returns NOMEM. *lphdLine is not written.
		/// </summary>
		public unsafe static int TSPI_lineOpen_Revised(uint dwDeviceID, nint htLine, int* lphdLine, uint dwTSPIVersion, Tapi.LineEvent_Delegate lpfnEventProc) {
			DebugOutput("+TSPI_lineOpen()");

			nint lpDRVLine = IntPtr.Zero;
			DebugOutput($"TSPI_lineOpen(A1)");

			Tapi.DRVLINE drvLine = new Tapi.DRVLINE();
			drvLine.htLine = htLine;
			drvLine.pfnEventProc = lpfnEventProc;
			drvLine.dwDeviceID = dwDeviceID;
			
			DebugOutput($"TSPI_lineOpen(A2)");

			try {
				DebugOutput($"TSPI_lineOpen(B1)");
				lpDRVLine = Marshal.AllocHGlobal(Marshal.SizeOf(drvLine));
			} catch (Exception e) {
				DebugOutput($"TSPI_lineOpen(B2)");
			}

			DebugOutput($"TSPI_lineOpen(C1)");

			if (lpDRVLine != IntPtr.Zero) {
				DebugOutput($"TSPI_lineOpen(C2)");

				DebugOutput("-TSPI_lineOpen()");

				return unchecked((int)Tapi.LINEERR.NONE);
			}

			DebugOutput("-TSPI_lineOpen(Fail)");

			return unchecked((int)Tapi.LINEERR.NOMEM);
		}

		public unsafe static int TSPI_linePark(uint dwRequestID, uint* hCall, uint dwParkMode, void* lpszDirAddress, void* lpNonDirAddress) {
			DebugOutput("#TSPI_linePark()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Returns success without writing *lphdCall or raising any event.
		/// </summary>
		public unsafe static int TSPI_linePickup(uint dwRequestID, uint* hdLine, uint dwAddressID, uint htCall, uint* lphdCall, void* lpszDestAddress, void* lpszGroupID) {
			DebugOutput("#TSPI_linePickup()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_linePrepareAddToConference(uint* hConfCall, uint* lphConsultCall, void* lpCallParams) {
			DebugOutput("#TSPI_linePrepareAddToConference()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineRedirect(uint dwRequestID, uint* hCall, void* lpszDestAddress, uint dwCountryCode) {
			DebugOutput("#TSPI_lineRedirect()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineSetCallData(uint* hCall, void* lpCallData, uint dwSize) {
			DebugOutput("#TSPI_lineSetCallData()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineSetCallParams(uint* hCall, uint dwBearerMode, uint dwMinRate, uint dwMaxRate, void* lpDialParams) {
			DebugOutput("#TSPI_lineSetCallParams()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineSetDefaultMediaDetection(uint* hdLine, uint dwMediaModes) {
			DebugOutput("#TSPI_lineSetDefaultMediaDetection()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineSetMediaMode(uint* hCall, uint dwMediaModes) {
			DebugOutput("#TSPI_lineSetMediaMode()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TSPI_lineSetStatusMessages(uint* hLine, uint dwLineStates, uint dwAddressStates) {
			DebugOutput("#TSPI_lineSetStatusMessages()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineSetupConference(uint dwRequestID, uint* hCall, uint* hLine, void* lphConfCall, void* lphConsultCall, uint dwNumParties, void* lpCallParams) {
			DebugOutput("#TSPI_lineSetupConference()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		public unsafe static int TSPI_lineSetupTransfer(uint dwRequestID, uint* hCall, uint* htConsultCall, void* lphConsultCall, void* lpCallParams) {
			DebugOutput("#TSPI_lineSetupTransfer()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineShutdown(uint* hLineApp) {
			DebugOutput("#TSPI_lineShutdown()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineUnhold(uint dwRequestID, uint* hCall) {
			DebugOutput("#TSPI_lineUnhold()");
			return unchecked((int)Tapi.LINEERR.NONE);
		}

		public unsafe static int TSPI_lineUnpark(uint dwRequestID, uint* hLine, uint dwAddressID, void* lphCall, void* lpszDestAddress) {
			DebugOutput("#TSPI_lineUnpark()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Runs on the UI side. It takes the first dwSize characters of lpParams, rejects anything
		/// not starting with "Dial:" as OPERATIONUNAVAIL, and passes the whole string, prefix
		/// included, to Process.Start. Substring throws ArgumentOutOfRangeException if dwSize
		/// exceeds the string length.
		/// </summary>
		public unsafe static long TUISPI_providerGenericDialog(void* lpfnUIDLLCallback, uint* htDlgInst, [MarshalAs(UnmanagedType.LPStr)] string lpParams, uint dwSize, uint* hEvent) {
			DebugOutput("+TUISPI_providerGenericDialog()");

			var str = lpParams.Substring(0, (int)dwSize);

			DebugOutput($"TUISPI_providerGenericDialog([{dwSize}],{str})");

			// Only "Dial:" commands are handed to the companion dialler
			if (!str.StartsWith("Dial:", StringComparison.Ordinal)) {
				return ErrorOutput("-TUISPI_providerGenericDialog()", unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL));
			}

			// Exceptions from Process.Start are not caught here and propagate to the caller.
			Process.Start(str);

			DebugOutput("-TUISPI_providerGenericDialog()");

			return 0;
		}

		/// <summary>
		/// Accepts and ignores data sent to an open dialog, returning 0.
		/// </summary>
		public unsafe static long TUISPI_providerGenericDialogData(uint* htDlgInst, void* lpParams, uint dwSize) {
			DebugOutput("+TUISPI_providerGenericDialogData()");

			DebugOutput("-TUISPI_providerGenericDialogData()");

			return 0;
		}

		/// <summary>
		/// Stores the async completion callback that TSPI_lineMakeCall depends on; the other
		/// arguments, including the device ID bases, are not kept.
		/// </summary>
		public unsafe static int TSPI_providerInit(uint dwTspiVersion, uint dwPermanentProviderId, uint dwLineDeviceIdBase, uint dwPhoneDeviceIdBase, uint dwNumLines, uint dwNumPhones, Tapi.AsyncCompletion_Delegate lpfnCompletionProc, void* lpdwTspiOptions) {
			DebugOutput($"+TSPI_providerInit({lpfnCompletionProc})");
			FnCompletionProc = lpfnCompletionProc;
			DebugOutput("-TSPI_providerInit()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TSPI_providerInstall(uint* hwndOwner, uint dwPermanentProviderID) {
			DebugOutput("#TSPI_providerInstall()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TSPI_providerRemove(uint* hwndOwner, uint dwPermanentProviderID) {
			DebugOutput("#TSPI_providerRemove()");
			return (int)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Clears none of the stored handles or callbacks.
		/// </summary>
		public static int TSPI_providerShutdown(uint dwTSPIVersion, uint dwPermanentProviderID) {
			DebugOutput("#TSPI_providerShutdown()");
			return (int)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Reports one line and no phones, and stores hProvider for SendCommandToDialog, so it must
		/// run before any dial.
		/// </summary>
		public unsafe static long TSPI_providerEnumDevices(uint dwPermanentProviderId, int* lpdwNumLines, int* lpdwNumPhones, nint hProvider, void* lpfnLineCreateProc, void* lpfnPhoneCreateProc) {
			DebugOutput("+TSPI_providerEnumDevices()");
			HProvider= hProvider;
			*lpdwNumLines = 1;
			*lpdwNumPhones = 0;
			DebugOutput("-TSPI_providerEnumDevices()");
			return (long)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Reports OPERATIONUNAVAIL, so no line device is ever created after startup.
		/// </summary>
		public unsafe static int TSPI_providerCreateLineDevice(void* dwTempID, uint dwDeviceID) {
			DebugOutput("#TSPI_providerCreateLineDevice()");
			return unchecked((int)Tapi.LINEERR.OPERATIONUNAVAIL);
		}

		/// <summary>
		/// Reports this assembly's path as the UI DLL. The path is lowercased and any \x86\ becomes
		/// \x64\; a 64-bit process then turns \x64\ into \x86\. Example: a 32-bit process at
		/// C:\Drv\x86\t.dll reports c:\drv\x64\t.dll, and a 64-bit process at C:\Drv\x64\t.dll
		/// reports c:\drv\x86\t.dll.
		/// </summary>
		public static int TSPI_providerUIIdentify(StringBuilder lpszUIDLLName) {
			DebugOutput("+TSPI_providerUIIdentify()");
			string location = System.Reflection.Assembly.GetExecutingAssembly().Location.ToLower().Replace(@"\x86\",@"\x64\");
			if(Environment.Is64BitProcess) {
				location = location.Replace(@"\x64\",@"\x86\");
			}
			DebugOutput("TSPI_providerUIIdentify(" + location + ")");

			// Appends to whatever the caller's builder already holds; the resulting length is not
			// checked.
			lpszUIDLLName.Append(location);
			DebugOutput("-TSPI_providerUIIdentify()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TUISPI_lineConfigDialog(void* lpfnUIDLLCallback, uint dwDeviceID, uint* hwndOwner, void* lpszDeviceClass) {
			DebugOutput("#TUISPI_lineConfigDialog()");
			return (int)Tapi.LINEERR.NONE;
		}


		public unsafe static int TUISPI_providerConfig(void* lpfnUIDLLCallback, uint* hwndOwner, uint dwPermanentProviderID) {
			DebugOutput("#TUISPI_providerConfig()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TUISPI_providerInstall(void* lpfnUIDLLCallback, int hwndOwner, uint dwPermanentProviderID) {
			DebugOutput("#TUISPI_providerInstall()");
			return (int)Tapi.LINEERR.NONE;
		}

		public unsafe static int TUISPI_providerRemove(void* lpfnUIDLLCallback, int hwndOwner, uint dwPermanentProviderID) {
			DebugOutput("#TUISPI_providerRemove()");
			return (int)Tapi.LINEERR.NONE;
		}

		/// <summary>
		/// Writes extNo as UTF-16 into data at offset, sets size to its byte count, advances offset
		/// by that count, and returns where the string starts. Example: offset 0 and "My location"
		/// give a return of 0, size 22 and offset 22. No terminating zero is added, and Array.Copy
		/// throws ArgumentException if the bytes don't fit in data.
		/// </summary>
		private static int AddNextData(ref byte[] data, ref int offset, ref int size, string extNo) {
			byte[] destBytes = UnicodeEncoding.Unicode.GetBytes(extNo);
			int retOffset = offset;
			size = destBytes.Length;
			Array.Copy(destBytes, 0, data, offset, size);
			offset += size;
			return retOffset;
		}
	}
}
