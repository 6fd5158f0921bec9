/*
 * Drives a HID telephony headset. It finds a device that reports the Telephony usage page and
 * opens it. It records which input buttons are absolute and which output report IDs hold the line,
 * off-hook, ring and mute indicators. Input reports go through Device_DataReceived, which decodes
 * the pressed usages and turns toggle-style buttons into on/off states; it then compares them with
 * the host's call state and raises HeadsetControl events such as answer, make, hang up or reject.
 * The host pushes call state back through the Set methods, which store it and call UpdateLED to
 * write output reports. Initialise must run first; until it opens a device, IsConnected is false
 * and UpdateLED does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Addins.Windows.Hid
{
    internal class HidHeadset
    {
        /// <summary>
        /// Handlers receive one HeadsetControlTypes value for each headset action that is
        /// recognised.
        /// </summary>
        public delegate void HeadsetControlEvent(HeadsetControlTypes EventType);

        /// <summary>
        /// Raised through SendHeadsetControl on the thread that runs Device_DataReceived.
        /// </summary>
        public event HeadsetControlEvent HeadsetControl;

        /// <summary>
        /// Set from the input button caps in Initialise. True means the device reports the button's
        /// current level. False means each report that lists the usage is a press that toggles the
        /// stored state.
        /// </summary>
        private bool offHookIsAbsolute = false;
        private bool muteIsAbsolute = false;
        private bool redialIsAbsolute = false;
        private string _selectedDevicePath = "";

        /// <summary>
        /// Report IDs of the output reports that hold each indicator, found in Initialise. Null
        /// means the device listed no such output, and UpdateLED skips it.
        /// </summary>
        private ushort? m_reportIdOnline = null;
        private ushort? m_reportIdOffhook = null;
        private ushort? m_reportIdRing = null;
        private ushort? m_reportIdMute = null;

        /// <summary>
        /// Call state set by the host through the Set methods. It drives the indicators and decides
        /// what a hook-switch change from the headset means.
        /// </summary>
        private bool m_stateOffhook = false;
        private bool m_stateRing = false;
        private bool m_stateMute = false;

        /// <summary>
        /// Hook-switch state last seen from the headset. It is kept apart from m_stateOffhook so a
        /// change on the headset can be told apart from the host's call state.
        /// </summary>
        private bool m_Offhook;
        private bool m_Redial = false;
        /// <summary>
        /// Armed by the first hook-switch report seen while ringing, and cleared when the second
        /// one raises RejectCall. Being static, it is shared by every HidHeadset instance.
        /// </summary>
        private static bool rejectCall = false;

        private HIDDevice device;

        public HidHeadset()
        {
        }

        public bool IsConnected
        {
            get
            {
                if (device == null)
                    return false;
                return device.DeviceConnected;
            }
        }

        /// <summary>
        /// Closes any open device, then enumerates HID devices and opens the telephony one. It
        /// reads the device's button caps to fill the absolute flags and the indicator report IDs.
        /// </summary>
        public void Initialise()
        {
            // DataReceived is unhooked before closing, so the old device can no longer deliver
            // reports into this instance.
            if (device != null)
            {
                device.DataReceived -= Device_DataReceived;
                device.close();
                device = null;
            }

            _selectedDevicePath = "";
            var hidDevices = HIDDevice.EnumerateConnectedDevices();

            foreach (var d in hidDevices)
            {
                Logger.Debug($"Device Path: {d.devicePath}");

                Logger.Debug(string.Format("Mnfr: {0} Product: {1} PID: {2} VID: {3} Serial : {4} UsagePage: {5}", d.serialNumber, d.product, d.PID, d.VID, d.serialNumber, d.UsagePage));

                // Each telephony match overwrites the path, so with several headsets the last one
                // enumerated wins.
                if (d.UsagePage == HidConstants.HIDUsagePage.Telephony)
                {
                    // _selectedDevicePath is cleared before enumerating, so a path from an earlier
                    // run never counts as selected.
                    _selectedDevicePath = d.devicePath;
                }
            }

            if (string.IsNullOrEmpty(_selectedDevicePath) == true)
            {
                Logger.Debug("Failed to find any devices with UsagePage = TELEPHONY");
            }
            else
            {
                Logger.Debug("Connecting to headet " + _selectedDevicePath);

                device = new HIDDevice(_selectedDevicePath);
                device.ConnectionStateChanged += Device_ConnectionStateChanged;
                device.DataReceived += Device_DataReceived;
                device.InitDevice();

                // Input caps on page 0x0B record whether the hook switch, mute and redial buttons
                // are absolute. Device_DataReceived uses this to choose between level handling and
                // toggle handling.
                for (int i = 0; i < device.InputButtonCaps.Length; i++)
                {
                    if (device.InputButtonCaps[i].UsagePage == 0x0B)
                    {
                        if (device.InputButtonCaps[i].NotRange.Usage == 0x0020) //HID_USAGE_TELEPHONY_HOOK_SWITCH
                            offHookIsAbsolute = device.InputButtonCaps[i].IsAbsolute;
                        else if (device.InputButtonCaps[i].NotRange.Usage == 0x002F) //HID_USAGE_TELEPHONY_MUTE
                            muteIsAbsolute = device.InputButtonCaps[i].IsAbsolute;
                        else if (device.InputButtonCaps[i].NotRange.Usage == 0x0024) //HID_USAGE_TELEPHONY_REDIAL
                            redialIsAbsolute = device.InputButtonCaps[i].IsAbsolute;
                    }
                }

                // Output caps on usage page 0x08 map indicator usages 0x2A, 0x17, 0x18 and 0x09 to
                // the report IDs that UpdateLED writes. Two indicators may share one report ID.
                for (int i = 0; i < device.OutputButtonCaps.Length; i++)
                {
                    if (device.OutputButtonCaps[i].UsagePage == 0x08)
                    {
                        if (device.OutputButtonCaps[i].NotRange.Usage == 0x002A) //HID_USAGE_TELEPHONY_LINE
                            m_reportIdOnline = (ushort)device.OutputButtonCaps[i].ReportID;
                        else if (device.OutputButtonCaps[i].NotRange.Usage == 0x0017) //HID_USAGE_TELEPHONY_DROP
                            m_reportIdOffhook = (ushort)device.OutputButtonCaps[i].ReportID;
                        else if (device.OutputButtonCaps[i].NotRange.Usage == 0x0018) //HID_USAGE_TELEPHONY_RING_ENABLE
                            m_reportIdRing = (ushort)device.OutputButtonCaps[i].ReportID;
                        else if (device.OutputButtonCaps[i].NotRange.Usage == 0x0009) //HID_USAGE_TELEPHONY_MUTE
                            m_reportIdMute = (ushort)device.OutputButtonCaps[i].ReportID;
                    }
                }
            }

            // Seeding m_Offhook from the host's off-hook state makes the first report compare
            // against the current call, so a call already in progress is not read as a fresh
            // pick-up.
            m_Redial = false;
            m_Offhook = m_stateOffhook;
        }

        /// <summary>
        /// On loss of connection the device is only closed; the field and the stored report IDs
        /// stay as they were.
        /// </summary>
        private void Device_ConnectionStateChanged(bool IsConnected)
        {
            if (!IsConnected)
            {
                Logger.Debug("Headset lost connection " + _selectedDevicePath);
                device?.close();
            }
            else
            {
                Logger.Debug("Headset connected " + _selectedDevicePath);
            }
        }

        public void Disconnect()
        {
            Logger.Debug("Disconnecting headset " + _selectedDevicePath);
            device?.close();
        }

        /// <summary>
        /// Decodes one input report into hook, mute and redial flags. It then raises events from
        /// how these differ from the stored headset state, read together with the host's call
        /// state.
        /// </summary>
        private void Device_DataReceived(byte[] message)
        {
            Logger.Debug("Received Data: " + BitConverter.ToString(message));

            ushort usagePage = 0x0B;

            // numUsages goes in as the capacity of usages and comes back as the count
            // HidP_GetUsages found. length is the input report size the parser expects.
            int numUsages = 32;
            int length = device.productInfo.IN_reportByteLength;

            ushort[] usages = new ushort[numUsages];

            // Only page 0x0B usages that are on in this report are returned, so a button missing
            // from the list reads as not pressed.
            NativeMethods.HidP_GetUsages(NativeMethods.HIDP_REPORT_TYPE.HidP_Input, usagePage, 0, usages, ref numUsages, device.PreParsedData, message, length);

            bool bOffhook = false;
            bool bMute = false;
            bool bRedial = false;

            for (int i = 0; i < numUsages; i++)
            {
                ushort usage = usages[i];

                Logger.Debug(string.Format("IN {0}", usage));

                switch (usage)
                {
                    case 0x20:  //HID_USAGE_TELEPHONY_HOOK_SWITCH
                        Logger.Debug(" = HID_USAGE_TELEPHONY_HOOK_SWITCH");
                        bOffhook = true;
                        break;
                    case 0x2F:  //HID_USAGE_TELEPHONY_MUTE:
                        Logger.Debug(" = HID_USAGE_TELEPHONY_MUTE");
                        bMute = true;
                        break;
                    case 0x24:  //HID_USAGE_TELEPHONY_REDIAL:
                        Logger.Debug(" = HID_USAGE_TELEPHONY_REDIAL");
                        bRedial = true;
                        break;
                    case 0x21:  //HID_USAGE_TELEPHONY_FLASH:
                        Logger.Debug(" = HID_USAGE_TELEPHONY_FLASH");
                        break;
                    case 0x97:  //HID_USAGE_TELEPHONY_LINE_BUSY:
                        Logger.Debug(" = IN HID_USAGE_TELEPHONY_LINE_BUSY");
                        break;
                    case 0x22:  //HID_USAGE_TELEPHONY_FEATURE:
                    case 0x23:  //HID_USAGE_TELEPHONY_SEND:
                    default:
                        break;
                }
            }

            // For relative buttons, a report that lists the usage flips the stored value and one
            // without it keeps that value. Example: m_stateMute is false and the report lists
            // 0x2F, so bMute becomes true and Mute is raised. A later report without 0x2F gives
            // bMute = m_stateMute = true, and nothing is raised.
            if(redialIsAbsolute == false)
                bRedial = (bRedial == false ? m_Redial : !m_Redial);
            if(muteIsAbsolute == false)
                bMute = (bMute == false ? m_stateMute : !m_stateMute);

            // Mute events fire only on a change. m_stateMute takes the headset's value so that
            // later SetMute and UpdateLED calls start from it.
            if (m_stateMute != bMute)
            {
                if (bMute)
                    SendHeadsetControl(HeadsetControlTypes.Mute);
                else
                    SendHeadsetControl(HeadsetControlTypes.UnMute);
                m_stateMute = bMute;
            }

            // The same toggle rule applies to the hook switch, with m_Offhook as the stored value.
            if(offHookIsAbsolute == false)
                bOffhook = (bOffhook == false ? m_Offhook : !m_Offhook);

            // An event needs a change in the headset's hook state (bOffhook against m_Offhook)
            // plus a host call state that gives it meaning. A pick-up while the host has no call
            // raises AnswerCall if ringing and MakeCall otherwise. A put-down while the host is
            // off hook raises HangupCall.
            if (bOffhook == true)
            {
                if (m_Offhook == false) //we were onhook, so a reset was received
                {
                    if (m_stateOffhook == false)
                    {
                        if (m_stateRing == true)
                        {
                            // Answer incoming call
                            Logger.Debug("IN Event: Answer incoming call");
                            SendHeadsetControl(HeadsetControlTypes.AnswerCall);
                        }
                        else
                        {
                            // Outgoing call
                            Logger.Debug("IN Event: Outgoing call");
                            SendHeadsetControl(HeadsetControlTypes.MakeCall);
                        }
                    }
                    else
                    {
                        // Do nothing
                    }
                }
                else
                {
                    // The hook stays off while ringing during a call. The first such report only
                    // arms rejectCall, and the second raises RejectCall.
                    if (m_stateRing == true)
                    {
                        // Reject call during an active call
                        if (rejectCall)
                        {
                            Logger.Debug("IN Event: Reject call during an active call");
                            SendHeadsetControl(HeadsetControlTypes.RejectCall);
                            rejectCall = false;
                        }
                        else
                        {
                            // Delay the reject event until we see the second reset, because the headset
                            // always gives us a seond hook switch for rejections
                            rejectCall = true;
                            // Returning early leaves m_Offhook untouched, so the next hook report
                            // lands in this same branch and completes the reject.
                            return;
                        }
                    }
                    else
                    {
                        // Do nothing
                    }
                }
            }
            else
            {
                if (m_Offhook == true) //we were offhook, ended call
                {
                    if (m_stateOffhook == true)
                    {
                        // End call
                        Logger.Debug("IN Event: End call");
                        SendHeadsetControl(HeadsetControlTypes.HangupCall);
                    }
                    else
                    {
                        // Do nothing
                    }
                }
                else
                {
                    // In ring
                    if (m_stateRing == true)
                    {
                        // Reject incoming call
                        if (rejectCall)
                        {
                            // Reached on the second on-hook report while ringing with no active
                            // call, after the first report armed rejectCall. That first report
                            // also returned early, so m_Offhook did not change in between.
                            Logger.Debug("IN Event: Reject incoming call");
                            SendHeadsetControl(HeadsetControlTypes.RejectCall);
                            rejectCall = false;
                        }
                        else
                        {
                            // Delay the reject event until we see the second reset, because the headset
                            // always gives us a seond hook switch for rejections
                            rejectCall = true;
                            return;
                        }
                    }
                    else
                    {
                        // Do nothing
                    }
                }
            }

            // Stored only after events are decided, so the comparisons above use the hook state
            // from before this report.
            m_Offhook = bOffhook;

            if (length < 0)
            {
                Logger.Debug("hid_read() returned error");
            }
        }

        private void SendHeadsetControl(HeadsetControlTypes headsetControl)
        {
            Logger.Debug("SendHeadsetControl " + headsetControl.ToString());
            HeadsetControl?.Invoke(headsetControl);
        }

        /// <summary>
        /// Each setter stores its value and refreshes only the reports that hold that indicator. It
        /// does nothing when the value is unchanged.
        /// </summary>
        public void SetOffHook(bool state)
        {
            if (m_stateOffhook != state)
            {
                Logger.Debug("Set off-hook: " + (state ? "Yes" : "No"));
                m_stateOffhook = state;
                UpdateLED(0x17); //HID_USAGE_TELEPHONY_DROP
            }
        }

        public void SetRing(bool state)
        {
            if (m_stateRing != state)
            {
                Logger.Debug("Set ring: " + (state ? "Yes" : "No"));
                m_stateRing = state;
                UpdateLED(0x18); //HID_USAGE_TELEPHONY_RING_ENABLE
            }
        }

        /// <summary>
        /// When both values change, one UpdateLED call covers both indicator groups, so a report
        /// they share is written once. Otherwise each setter runs and skips whichever value did not
        /// change. Example: off-hook goes false to true and ring stays true, so the else branch
        /// runs and only SetOffHook writes.
        /// </summary>
        public void SetOffhookRing(bool stateOffhook, bool stateRing)
        {
            if ((m_stateOffhook != stateOffhook)
                && (m_stateRing != stateRing))
            {
                Logger.Debug("Set off-hook: " + (stateOffhook ? "Yes" : "No"));
                Logger.Debug("Set ring: " + (stateRing ? "Yes" : "No"));
                m_stateOffhook = stateOffhook;
                m_stateRing = stateRing;
                UpdateLED(0x17, 0x18); //HID_USAGE_TELEPHONY_DROP, HID_USAGE_TELEPHONY_RING_ENABLE
            }
            else
            {
                SetOffHook(stateOffhook);
                SetRing(stateRing);
            }
        }

        public void SetMute(bool state)
        {
            if (m_stateMute != state)
            {
                Logger.Debug("Set mute: " + (state ? "Yes" : "No") + " ");
                m_stateMute = state;
                UpdateLED(0x09); //HID_USAGE_TELEPHONY_MUTE
            }
        }

        /// <summary>
        /// Writes the output reports for the given indicator usages, or for every known indicator
        /// when Usage is null. Each report is rebuilt from all stored states mapped to its ID, not
        /// just the one requested. Writing it therefore keeps the current state of any other
        /// indicator that shares the report.
        /// </summary>
        public void UpdateLED(ushort? Usage = null, ushort? Usage2 = null)
        {
            if (IsConnected == false)
                return;

            int length = device.productInfo.OUT_reportByteLength;

            // A device with no output report has nothing to write.
            if (length <= 0)
                return;

            List<ushort> list = new List<ushort>();

            // Usage 0x17 also brings in the line report, since both indicators follow
            // m_stateOffhook. The Contains checks keep a report ID listed once when indicators
            // share it.
            if ((Usage == null) || (Usage == 0x17) || (Usage2 == 0x17)) //HID_USAGE_TELEPHONY_DROP
            {
                if (m_reportIdOnline != null && !list.Contains((ushort)m_reportIdOnline))
                    list.Add((ushort)m_reportIdOnline);

                if (m_reportIdOffhook != null && !list.Contains((ushort)m_reportIdOffhook))
                    list.Add((ushort)m_reportIdOffhook);
            }

            if ((Usage == null) || (Usage == 0x18) || (Usage2 == 0x18)) //HID_USAGE_TELEPHONY_RING_ENABLE
            {
                if (m_reportIdRing != null && !list.Contains((ushort)m_reportIdRing))
                    list.Add((ushort)m_reportIdRing);
            }

            if ((Usage == null) || (Usage == 0x09) || (Usage2 == 0x09)) //HID_USAGE_TELEPHONY_MUTE
            {
                if (m_reportIdMute != null && !list.Contains((ushort)m_reportIdMute))
                    list.Add((ushort)m_reportIdMute);
            }

            foreach (ushort reportId in list)
            {
                // At most four usages can be set per report here, within the eight slots.
                ushort[] usagelist = new ushort[8]; // Max simultaneous
                byte[] buf = new byte[length];
                int usagelen = 0;

                // Example: line and off-hook both on report 2 with m_stateOffhook true give a
                // single report 2 carrying usages 0x2A and 0x17.
                buf[0] = (byte)reportId;

                if (reportId == m_reportIdOnline && m_stateOffhook)
                {
                    usagelist[usagelen++] = 0x2A; //HID_USAGE_TELEPHONY_LINE
                }

                if (reportId == m_reportIdOffhook && m_stateOffhook)
                {
                    usagelist[usagelen++] = 0x17; //HID_USAGE_TELEPHONY_DROP
                }

                if (reportId == m_reportIdRing && m_stateRing)
                {
                    usagelist[usagelen++] = 0x18; //HID_USAGE_TELEPHONY_RING_ENABLE
                }

                if (reportId == m_reportIdMute && m_stateMute)
                {
                    usagelist[usagelen++] = 0x09; //HID_USAGE_TELEPHONY_MUTE
                }

                // Indicators whose state is false are left out of usagelist. Their bits stay zero
                // in the fresh buffer, so this write turns them off.
                NativeMethods.HidP_SetUsages(NativeMethods.HIDP_REPORT_TYPE.HidP_Output, 0x08, 0, usagelist, ref usagelen, device.PreParsedData, buf, length);

                Logger.Debug("Report:");
                for (int i = 0; i < length; i++)
                {
                    Logger.Debug(buf[i].ToString("X2"));
                }

                Logger.Debug(string.Format("OUT set {0} Usage(s), report id {1}", usagelen, reportId));

                device.write(buf);
            }
        }
    }
}
