/*
 * Enumerations used by the SDK's options for codecs, media direction, DTMF method, recording and
 * file format, log level, session refresh side, SRTP policy and transport.
 */
namespace ValteRel
{
    public enum AUDIOCODEC_TYPE
    {
        /// <summary>
        /// NONE is -1 so it cannot clash with a real codec, since PCMU takes 0.
        /// </summary>
        AUDIOCODEC_NONE = -1,
        /// <summary>
        /// Members are not declared in numeric order: G729 is 18 yet comes before PCMA at 8.
        /// </summary>
        AUDIOCODEC_G729 = 18,
        AUDIOCODEC_PCMA = 8,
        AUDIOCODEC_PCMU = 0,
        AUDIOCODEC_GSM = 3,
        AUDIOCODEC_G722 = 9,
        /// <summary>
        /// Values from 97 up fall in the RTP dynamic payload-type range, 96 to 127, as does DTMF at
        /// 101.
        /// </summary>
        AUDIOCODEC_ILBC = 97,
        AUDIOCODEC_AMR = 98,
        AUDIOCODEC_AMRWB = 99,
        AUDIOCODEC_SPEEX = 100,
        AUDIOCODEC_SPEEXWB = 102,
        AUDIOCODEC_ISACWB = 103,
        AUDIOCODEC_ISACSWB = 104,
        AUDIOCODEC_G7221 = 121,
        AUDIOCODEC_OPUS = 105,
        AUDIOCODEC_DTMF = 101
    }

    public enum DIRECTION_MODE
    {
        DIRECTION_NONE,
        DIRECTION_SEND_RECV,
        DIRECTION_SEND,
        DIRECTION_RECV,
        DIRECTION_INACTIVE
    }

    public enum DTMF_METHOD
    {
        DTMF_RFC2833,
        DTMF_INFO
    }

    public enum FILE_FORMAT
    {
        FILEFORMAT_NONE,
        FILEFORMAT_WAVE,
        FILEFORMAT_AMR,
        FILEFORMAT_MP3,
        FILEFORMAT_MP4
    }

    public enum VALTEREL_LOG_LEVEL
    {
        VALTEREL_LOG_NONE = -1,
        /// <summary>
        /// Later members count up from 1, giving WARNING 2, INFO 3 and DEBUG 4.
        /// </summary>
        VALTEREL_LOG_ERROR = 1,
        VALTEREL_LOG_WARNING,
        VALTEREL_LOG_INFO,
        VALTEREL_LOG_DEBUG
    }

    public enum RECORD_MODE
    {
        RECORD_NONE,
        RECORD_RECV,
        RECORD_SEND,
        RECORD_BOTH
    }

    public enum SESSION_REFRESH_MODE
    {
        SESSION_REFERESH_UAC,
        SESSION_REFERESH_UAS
    }

    public enum SRTP_POLICY
    {
        SRTP_POLICY_NONE,
        SRTP_POLICY_FORCE,
        SRTP_POLICY_PREFER
    }

    public enum TRANSPORT_TYPE
    {
        TRANSPORT_UDP,
        TRANSPORT_TLS,
        TRANSPORT_TCP,
        TRANSPORT_PERS
    }

    public enum VIDEOCODEC_TYPE
    {
        VIDEO_CODE_NONE = -1,
        VIDEO_CODEC_I420 = 113,
        VIDEO_CODEC_H263 = 34,
        VIDEO_CODEC_H263_1998 = 115,
        VIDEO_CODEC_H264 = 125,
        VIDEO_CODEC_VP8 = 120,
        VIDEO_CODEC_VP9 = 122
    }
}
