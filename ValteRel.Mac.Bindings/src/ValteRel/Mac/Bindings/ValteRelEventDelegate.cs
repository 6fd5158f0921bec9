/*
 * Lets managed code receive event callbacks from a native library. The class is an NSObject
 * registered with the Objective-C runtime, and each virtual method is exported under an
 * Objective-C selector, so a native message with that selector lands in the matching C# override.
 * A subclass overrides the events it needs, and an instance is passed to native code as a
 * delegate. Sessions, subscriptions and messages are named by nint ids that link separate
 * callbacks, and binary payloads arrive as a native address plus a length. Every base method
 * throws, so overrides must not call base.
 */
namespace ValteRel.Mac.Bindings {
	using System;
	using System.ComponentModel;
	using ObjCRuntime;
	using Foundation;
	using AppKit;
	using ValteRel;
	
	/// <summary>
	/// Protocol and Model mark this as the managed model of an Objective-C protocol. Register gives
	/// the Objective-C class name, and false there means the class is not a wrapper over an
	/// existing native class. Under the Xamarin registrar, a model class answers
	/// respondsToSelector: only for the methods a subclass overrides, so native code can test which
	/// events are handled.
	/// </summary>
	[Protocol]
	[Register ("ApiDefinition__ValteRel_Mac_Bindings_ValteRelEventDelegate", false)]
	[Model]
	public class ValteRelEventDelegate : NSObject, IValteRelEventDelegate
	{
		/// <summary>
		/// Creates a new native instance. Calling base with NSObjectFlag.Empty skips NSObject's own
		/// allocation and init, so the handle is set here instead.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public ValteRelEventDelegate () : base (NSObjectFlag.Empty)
		{
			// Cleared before InitializeHandle because the managed type is a registered subclass,
			// not a direct binding. Messages must therefore go through objc_msgSendSuper on
			// SuperHandle rather than a plain objc_msgSend.
			IsDirectBinding = false;
			// Sends init to the superclass implementation and adopts the returned pointer as this
			// object's handle. The selector name is passed so that a failed init can be reported
			// by name.
			InitializeHandle (ApiDefinition.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.GetHandle ("init")), "init");
		}

		/// <summary>
		/// Chaining constructor for subclasses that run their own Objective-C init. It creates no
		/// native object itself.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected ValteRelEventDelegate (NSObjectFlag t) : base (t)
		{
			// Set for the same reason as in the public constructor, since a subclass that later
			// initializes the handle relies on it.
			IsDirectBinding = false;
		}

		/// <summary>
		/// Used when an already existing native instance surfaces as this managed type. The handle
		/// is taken as is and no init message is sent.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal ValteRelEventDelegate (NativeHandle handle) : base (handle)
		{
			IsDirectBinding = false;
		}

		/// <summary>
		/// Native code calls each method by the selector in its Export attribute, and arguments are
		/// matched by position. Selector labels such as audioCodecs: therefore need not equal C#
		/// names such as audioCodecNames. Here reason and code carry the failure text and number as
		/// native code gives them.
		/// </summary>
		[Export ("onACTVTransferFailure:reason:code:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onACTVTransferFailure (nint sessionId, string reason, int code) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onACTVTransferSuccess:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onACTVTransferSuccess (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// data is a raw native address, not a managed array, and the binding does not copy it. An
		/// override reads from it using dataLength, for example with Marshal.Copy. callbackType
		/// carries the value the selector labels audioCallbackMode.
		/// </summary>
		[Export ("onAudioRawCallback:audioCallbackMode:data:dataLength:samplingFreqHz:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onAudioRawCallback (nint sessionId, int callbackType, nint data, int dataLength, int samplingFreqHz) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Unlike most events, this one takes no session id. The four strings arrive in selector
		/// order.
		/// </summary>
		[Export ("onDialogStateUpdated:BLFDialogState:BLFDialogId:BLFDialogDirection:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onDialogStateUpdated (string BLFMonitoredUri, string BLFDialogState, string BLFDialogId, string BLFDialogDirection) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Answered and incoming invites share one parameter layout. existsAudio and existsVideo
		/// flag the media kinds, and each codec list arrives as a single string, not an array.
		/// </summary>
		[Export ("onInviteAnswered:callerDisplayName:caller:calleeDisplayName:callee:audioCodecs:videoCodecs:existsAudio:existsVideo:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteAnswered (nint sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onInviteBeginingForward:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteBeginingForward (string forwardTo) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onInviteClosed:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteClosed (nint sessionId, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onInviteConnected:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteConnected (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Besides the caller and callee pairs, a failure carries both a text reason and a numeric
		/// code, plus the full sipMessage text.
		/// </summary>
		[Export ("onInviteFailure:callerDisplayName:caller:calleeDisplayName:callee:reason:code:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteFailure (nint sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string reason, int code, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onInviteIncoming:callerDisplayName:caller:calleeDisplayName:callee:audioCodecs:videoCodecs:existsAudio:existsVideo:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteIncoming (nint sessionId, string callerDisplayName, string caller, string calleeDisplayName, string callee, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Two overloads share the name onInviteRinging but map to different selectors. C# picks an
		/// overload by its parameter types, so an override must use the signature whose selector
		/// native code sends, or that event never reaches it.
		/// </summary>
		[Export ("onInviteRinging:withHasEarlyMedia:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteRinging (nint sessionId, bool hasEarlyMedia) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// This overload carries status text, status code and the SIP message. Overriding only the
		/// other overload leaves this selector unhandled.
		/// </summary>
		[Export ("onInviteRinging:statusText:statusCode:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteRinging (nint sessionId, string statusText, int statusCode, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// existsEarlyMedia is reported separately from existsAudio and existsVideo.
		/// </summary>
		[Export ("onInviteSessionProgress:audioCodecs:videoCodecs:existsEarlyMedia:existsAudio:existsVideo:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteSessionProgress (nint sessionId, string audioCodecNames, string videoCodecNames, bool existsEarlyMedia, bool existsAudio, bool existsVideo, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onInviteTrying:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteTrying (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Only this event has a screen codec list and an existsScreen flag alongside audio and
		/// video.
		/// </summary>
		[Export ("onInviteUpdated:audioCodecs:videoCodecs:screenCodecNames:existsAudio:existsVideo:existsScreen:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onInviteUpdated (nint sessionId, string audioCodecNames, string videoCodecNames, string screenCodecNames, bool existsAudio, bool existsVideo, bool existsScreen, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onPlayFileFinished:fileName:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onPlayFileFinished (nint sessionId, string fileName) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Presence events carry no numeric id. The peer is given only by the from string, with
		/// fromDisplayName beside it.
		/// </summary>
		[Export ("onPresenceOffline:from:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onPresenceOffline (string fromDisplayName, string from) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onPresenceOnline:from:stateText:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onPresenceOnline (string fromDisplayName, string from, string stateText) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// subscribeId has the same nint form as the id passed to onSubscriptionFailure and
		/// onSubscriptionTerminated.
		/// </summary>
		[Export ("onPresenceRecvSubscribe:fromDisplayName:from:subject:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onPresenceRecvSubscribe (nint subscribeId, string fromDisplayName, string from, string subject) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// RTPPacket is a native address, and packetSize gives its length. direction uses the
		/// DIRECTION_MODE enum, while mediaType stays a plain int.
		/// </summary>
		[Export ("onRTPPacketCallback:mediaType:direction:RTPPacket:packetSize:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRTPPacketCallback (nint sessionId, int mediaType, DIRECTION_MODE direction, nint RTPPacket, int packetSize) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// referId is an int, while sessionId is an nint; the two are separate identifiers.
		/// </summary>
		[Export ("onReceivedRefer:referId:to:from:referSipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onReceivedRefer (nint sessionId, int referId, string to, string referFrom, string referSipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onReceivedSignaling:message:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onReceivedSignaling (nint sessionId, string signaling) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRecvDtmfTone:tone:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvDtmfTone (nint sessionId, int tone) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRecvInfo:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvInfo (string infoMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// messageData and messageDataLength take the same address-and-length form as the raw media
		/// callbacks. mimeType and subMimeType describe that payload.
		/// </summary>
		[Export ("onRecvMessage:mimeType:subMimeType:messageData:messageDataLength:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvMessage (nint sessionId, string mimeType, string subMimeType, nint messageData, int messageDataLength) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// The notify payload uses the same address-and-length pair, read through
		/// messageDataLength.
		/// </summary>
		[Export ("onRecvNotifyOfSubscription:notifyMessage:messageData:messageDataLength:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvNotifyOfSubscription (nint sessionId, string notifyMessage, nint messageData, int messageDataLength) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRecvOptions:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvOptions (string optionsMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Out-of-dialog messages have no session id. Sender and recipient each come as an address
		/// plus a display name.
		/// </summary>
		[Export ("onRecvOutOfDialogMessage:from:toDisplayName:to:mimeType:subMimeType:messageData:messageDataLength:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRecvOutOfDialogMessage (string fromDisplayName, string from, string toDisplayName, string to, string mimeType, string subMimeType, nint messageData, int messageDataLength, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onReferAccepted:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onReferAccepted (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onReferRejected:reason:code:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onReferRejected (nint sessionId, string reason, int code) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Registration success and failure have identical signatures and take no id. An override
		/// placed on the wrong one still compiles.
		/// </summary>
		[Export ("onRegisterFailure:statusCode:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRegisterFailure (string statusText, int statusCode, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRegisterSuccess:statusCode:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRegisterSuccess (string statusText, int statusCode, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRemoteHold:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRemoteHold (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onRemoteUnHold:audioCodecs:videoCodecs:existsAudio:existsVideo:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onRemoteUnHold (nint sessionId, string audioCodecNames, string videoCodecNames, bool existsAudio, bool existsVideo) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Both in-dialog send results give sessionId and messageId, so an override can match the
		/// result to a sent message.
		/// </summary>
		[Export ("onSendMessageFailure:messageId:reason:code:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSendMessageFailure (nint sessionId, nint messageId, string reason, int code, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onSendMessageSuccess:messageId:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSendMessageSuccess (nint sessionId, nint messageId, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Out-of-dialog send results are keyed only by messageId, with no session.
		/// </summary>
		[Export ("onSendOutOfDialogMessageFailure:fromDisplayName:from:toDisplayName:to:reason:code:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSendOutOfDialogMessageFailure (nint messageId, string fromDisplayName, string from, string toDisplayName, string to, string reason, int code, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onSendOutOfDialogMessageSuccess:fromDisplayName:from:toDisplayName:to:sipMessage:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSendOutOfDialogMessageSuccess (nint messageId, string fromDisplayName, string from, string toDisplayName, string to, string sipMessage) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onSendingSignaling:message:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSendingSignaling (nint sessionId, string signaling) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// stat arrives as one string; any structure inside it is left for the override to parse.
		/// </summary>
		[Export ("onStatistics:stat:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onStatistics (nint sessionId, string stat) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onSubscriptionFailure:statusCode:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSubscriptionFailure (nint subscribeId, int statusCode) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onSubscriptionTerminated:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onSubscriptionTerminated (nint subscribeId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onTransferRinging:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onTransferRinging (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onTransferTrying:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onTransferTrying (nint sessionId) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// This is the only callback with a return value. The base throws, so there is no default
		/// result, and an override must return the int handed back to the native caller. data is a
		/// native address used with dataLength, and width and height give the frame size.
		/// </summary>
		[Export ("onVideoRawCallback:videoCallbackMode:width:height:data:dataLength:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual int onVideoRawCallback (nint sessionId, int callbackType, int width, int height, nint data, int dataLength) { throw new You_Should_Not_Call_base_In_This_Method (); }

		/// <summary>
		/// Fax and voice waiting-message events share one signature. For messageAccount, the four
		/// counts split messages into urgent and normal, new and old.
		/// </summary>
		[Export ("onWaitingFaxMessage:urgentNewMessageCount:urgentOldMessageCount:newMessageCount:oldMessageCount:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onWaitingFaxMessage (string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount) { throw new You_Should_Not_Call_base_In_This_Method (); }

		[Export ("onWaitingVoiceMessage:urgentNewMessageCount:urgentOldMessageCount:newMessageCount:oldMessageCount:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual void onWaitingVoiceMessage (string messageAccount, int urgentNewMessageCount, int urgentOldMessageCount, int newMessageCount, int oldMessageCount) { throw new You_Should_Not_Call_base_In_This_Method (); }
	}
}
