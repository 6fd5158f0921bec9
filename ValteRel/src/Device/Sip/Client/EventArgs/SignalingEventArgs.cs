/*
 * Event arguments that add a SIP signaling string to SessionEventArgs; the property reads and
 * writes one backing field and does no validation.
 */
namespace Device.NewSip.Client.EventArgs
{
    /// <summary>
    /// Signaling参数
    /// </summary>
    public class SignalingEventArgs : SessionEventArgs
    {
        private string _Signaling;
        /// <summary>
        /// 获取SIP信令
        /// </summary>
        public string Signaling
        {
            get
            {
                return this._Signaling;
            }
            set
            {
                this._Signaling = value;
            }
        }
    }
}
