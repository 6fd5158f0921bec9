/*
 * Builds the configuration page's text boxes and keeps references in fields for LoadConfig and
 * SaveConfig. They are also listed in _controls, which Controls copies out in this order.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Jaldelor
{
    public partial class JaldelorConfig
    {
        private TextBox _url;
        private TextBox _token;
        private TextBox _extensionNumber;


        private readonly List<BaseControl> _controls = new List<BaseControl>();
        
        /// <summary>
        /// LoadConfig sets this and SaveConfig writes into it, so LoadConfig has to run first.
        /// </summary>
        private JaldelorSettings _currentSettings;

        private void CreateControls()
        {
            _url = new TextBox()
            {
                Label = "URL",
            };
            _token = new TextBox()
            {
                Label = "Token",
                IsPassword = true,
            };
            _extensionNumber = new TextBox()
            {
                Label = "Extension",
            };

            // Clearing first keeps repeated calls from listing the boxes twice.
            _controls.Clear();
            _controls.AddRange(new BaseControl[]
            {
                _url,
                _token,
                _extensionNumber
            });
        }

        public JaldelorConfig (JaldelorAddin addin) : base (addin)
        {
            CreateControls();
        }

    }

}
