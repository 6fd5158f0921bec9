/*
 * Coordinates two timeline fragments and an address book search inside one tabbed control. The
 * "Activity" timeline is the lead: refresh clicks, record-type selection and saving go through it.
 * Its progress drives the loading spinner, and each contact it reports starts an address book
 * search on that contact's number. Contact loading and call tracking are forwarded to both
 * timelines, while the "Related" timeline is refreshed after the shared record types change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIX.Common.Branding;
using System.Drawing;
using IXRIRIX.Common.Extensions;
using System.Windows.Forms;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Windows.Extensions;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.Windows.Controls;

namespace IXRIRIX.Presentation.Windows.Fragments
{

    [BrandableField("Tabbed", "AddressBookTabbedViewBoolean", new string[] { "addressBookSearchQueryControlFragment" })]
    public partial class RelatedDataFullControlFragment : BaseControl, ICompoundFragment
    {
        #region Constructor

        // OnBranding writes to refreshLabel, menuLabel and the hover extender, so those controls
        // must exist before branding is applied.
        public RelatedDataFullControlFragment()
        {
            InitializeComponent();
            this.ApplyBranding();
        }

        #endregion

        #region Branding

        [BrandableMethod]
        protected void OnBranding([Brandable("RelatedWindowRefreshImage")]      Image refreshImage, [Brandable("RelatedWindowRefreshHoverImage")]   Image refreshHoverImage,
                                  [Brandable("RelatedWindowMenuImage")]   Image menuImage,[Brandable("RelatedWindowMenuHoverImage")]   Image menuHoverImage
                                 )
        {
            refreshLabel.Image = refreshImage;
            // The unhover image is set to the branded image too, so moving the pointer off the
            // label restores the branded image rather than the one from the resources.
            hoverImageExtenderProvider1.SetUnhoverImage(refreshLabel, refreshImage);
            hoverImageExtenderProvider1.SetHoverImage(refreshLabel, refreshHoverImage);

            menuLabel.Image = menuImage;
            hoverImageExtenderProvider1.SetUnhoverImage(menuLabel, menuImage);
            hoverImageExtenderProvider1.SetHoverImage(menuLabel, menuHoverImage);

        }
        #endregion

        #region ICompoundFragment Members

        public IEnumerable<Common.Presentation.IFragment> Fragments
        {
            get
            {
                // Builds a new array on each read, in the order Activity timeline, Related
                // timeline, address book search.
                return new IFragment[] {relatedTimelineControlFragment1, relatedTimelineControlFragment2, addressBookSearchQueryControlFragment};
            }
        }
        #endregion

        [Browsable(false)]
        public bool TrackConnectedCall
        {
            // The getter reads only the Activity timeline. The setter writes both, so the two stay
            // in step as long as they are set through this property.
            get { return relatedTimelineControlFragment1.TrackConnectedCall; }
            set
            {
                relatedTimelineControlFragment1.TrackConnectedCall = value;
                relatedTimelineControlFragment2.TrackConnectedCall = value;
            }
        }

        private void refreshLabel_Click(object sender, System.EventArgs e)
        {
            relatedTimelineControlFragment1.RaiseRefreshCrmInfo();
        }

        private void menuLabel_Click(object sender, System.EventArgs e)
        {
            var ctrl = (Control) sender;
            // Drops the menu from the bottom-left corner of the clicked label, opening down and to
            // the right.
            contextMenuStrip1.Show(ctrl, new Point(0, ctrl.Height), ToolStripDropDownDirection.BelowRight);
        }


        private void helloToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
        }

        public void LoadContact(object payload, ICallSourceModel call)
        {
            relatedTimelineControlFragment1.LoadContact(payload, call);
            relatedTimelineControlFragment2.LoadContact(payload, call);
        }

        private void selectDataTypesToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            using (var form = new RelatedDataTypePickerForm())
            {
                // The picker is given the Activity timeline's record types. After OK, that same
                // collection is copied to the Related timeline, saved through the Activity
                // timeline, and the Related timeline is reloaded.
                form.Setup(relatedTimelineControlFragment1.RelatedRecordTypes);
                var parent = FindForm();
                form.Owner = parent;
                if (form.ShowDialog(parent)==DialogResult.OK)
                {
                    relatedTimelineControlFragment2.RelatedRecordTypes = relatedTimelineControlFragment1.RelatedRecordTypes;
                    relatedTimelineControlFragment1.RaiseSaveRecordTypes();
                    relatedTimelineControlFragment2.RaiseRefreshCrmInfo();
                }
            }
        }

        private void relatedTimelineControlFragment1_RelatedDataProgressChanged(object sender, System.EventArgs e)
        {
            var progress = sender.Cast<RelatedTimelineControlFragment>().RelatedDataProgress;
            // Shows the spinner only for 0 through 99. For example, 40 shows it, while 100 or -1
            // hides it.
            loadingPictureBox.Visible = progress >= 0 && progress < 100;
        }

        private void relatedTimelineControlFragment1_ContactChanged(object sender, System.EventArgs e)
        {

            var contact = this.relatedTimelineControlFragment1.Contact;
            // A null contact leaves the previous search query and results untouched.
            if (contact != null)
            {
                addressBookSearchQueryControlFragment.SearchQuery = contact.Number;
                addressBookSearchQueryControlFragment.RaiseSearch();
            }
        }
    }



}
