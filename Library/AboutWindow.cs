/*
 * The About dialog: it shows the product name taken from BrandInfo and the running application's
 * version on two lines beside a 32-pixel picture. The picture stays empty until the caller passes
 * an icon to SetIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// Shows the product name and version.
	/// </summary>
	public class AboutWindow : Form
	{
		private PictureBox picture;
		private Label product;
		private Button ok;

		public AboutWindow()
		{
			picture = new PictureBox();
			picture.Location = new Point(12, 12);
			picture.Size = new Size(32, 32);
			product = new Label();
			product.Name = "product";
			product.Location = new Point(56, 12);
			product.Size = new Size(260, 40);
			// The newline splits the label into a name line and a version line.
			product.Text = string.Format("{0}\nVersion {1}", BrandInfo.getInstance().ProductName, Application.ProductVersion);
			ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(241, 60);

			Controls.AddRange(new Control[] { picture, product, ok });
			AcceptButton = ok;
			// OK is both accept and cancel button, so Enter and Escape both close the dialog.
			CancelButton = ok;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(328, 95);
			Text = "About " + BrandInfo.getInstance().ProductName;
		}

		/// <summary>
		/// Sets the icon shown in the window.
		/// </summary>
		public void SetIcon(Icon icon)
		{
			Icon = icon;
			// Also sets the form's own icon; a null icon throws here at ToBitmap.
			picture.Image = icon.ToBitmap();
		}
	}
}
