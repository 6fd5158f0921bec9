/*
 * Extender provider that gives any Control HoverImage and UnhoverImage properties. Both images are
 * kept per control in dictionaries. Mouse enter and leave handlers swap the displayed image on a
 * Label or PictureBox, or the background image on any other control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Components
{
	[ProvideProperty("HoverImage", typeof(Control))]
	[ProvideProperty("UnhoverImage", typeof(Control))]
	public class HoverImageExtenderProvider : Component, IExtenderProvider
	{
		private readonly Dictionary<Control, Image> _hoverImages = new Dictionary<Control, Image>();
		private readonly Dictionary<Control, Image> _unhoverImages = new Dictionary<Control, Image>();

		public bool CanExtend(object extendee)
		{
			return extendee is Control;
		}

		public void ClearImages()
		{
			_hoverImages.Clear();
			_unhoverImages.Clear();
		}

		[DefaultValue(null)]
		public Image GetUnhoverImage(Control control)
		{
			Image img;

			// A control with no stored image yields null, so leaving such a control clears its
			// image.
			if (!_unhoverImages.TryGetValue(control, out img))
				return null;

			return img;
		}

		[DefaultValue(null)]
		public Image GetHoverImage(Control control)
		{
			Image img;

			if (!_hoverImages.TryGetValue(control, out img))
				return null;

			return img;
		}

		public void SetUnhoverImage(Control control, Image value)
		{
			_unhoverImages[control] = value;
			// This applies the image at once when the cursor is outside. It attaches no handlers,
			// so later swaps happen only while a hover image is set.
			if (!control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition)))
				ControlOnMouseLeave(control, System.EventArgs.Empty);
		}

		public void SetHoverImage(Control control, Image value)
		{
			// Detaching first prevents handlers from being added twice when the property is set
			// repeatedly.
			control.MouseEnter -= ControlOnMouseEnter;
			control.MouseLeave -= ControlOnMouseLeave;

			// A null hover image removes the entry and leaves the handlers detached. The stored
			// unhover image is kept.
			if (value == null)
			{
				_hoverImages.Remove(control);
				return;
			}

			_hoverImages[control] = value;


			control.MouseEnter += ControlOnMouseEnter;
			control.MouseLeave += ControlOnMouseLeave;
			// If the cursor is already over the control, the hover image is shown at once without
			// waiting for MouseEnter.
			if (control.ClientRectangle.Contains(control.PointToClient(Control.MousePosition)))
				ControlOnMouseEnter(control, System.EventArgs.Empty);
		}

		private void ControlOnMouseLeave(object sender, System.EventArgs e)
		{
			var control = (Control)sender;
			SetImage(control, GetUnhoverImage(control));
		}

		private void ControlOnMouseEnter(object sender, System.EventArgs e)
		{
			var control = (Control)sender;
			SetImage(control, GetHoverImage(control));
		}

		private static void SetImage(Control control, Image image)
		{
			if (control is Label l)
			{
				l.Image = image;
			}
			else if (control is PictureBox pb)
			{
				pb.Image = image;
			}
			else
			{
				control.BackgroundImage = image;
			}
		}

		private static Image GetImage(Control control)
		{
			if (control is Label l)
			{
				return l.Image;
			}
			else if (control is PictureBox pb)
			{
				return pb.Image;
			}
			else
			{
				return control.BackgroundImage;
			}
		}
	}
}
