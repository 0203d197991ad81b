/*
 * A modal dialog that edits the server name held in the PersistentSettings singleton. The
 * constructor loads the stored name into the text box. OK copies the text back and saves it, while
 * Cancel leaves the setting unchanged. ServerName exposes the loaded or accepted value.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ixdalin.Praesideo.LoggingApplication.Client
{
  /// <summary>
  /// Returned by ShowOptions.
  /// </summary>
  public class OptionsWindow : Form
  {
    private const string INVALID_VALUE_ENTERED = "InvalidValueEntered";

    private string serverName;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label descriptionServer;
    private System.Windows.Forms.TextBox textServer;
    private System.Windows.Forms.Button ok;
    private System.Windows.Forms.Button cancel;
    
    public OptionsWindow()
    {
      // The controls must exist before textServer can be filled, so this call runs first.
      InitializeComponent();
      ReadOptions();
      textServer.Text = serverName;
    }

    public string ServerName
    {
      get
      {
        return serverName;
      }
    }

    private void ReadOptions()
    {
      serverName = PersistentSettings.getInstance().ServerName;
    }

    private void WriteOptions()
    {
      PersistentSettings.getInstance().ServerName = serverName;
    }

    private void ok_Click(object sender, EventArgs e)
    {
      // The field is updated before WriteOptions, because WriteOptions saves the field rather than
      // the text box.
      serverName = textServer.Text;
      WriteOptions();
      // Setting DialogResult closes the modal dialog and returns OK to the caller.
      DialogResult = System.Windows.Forms.DialogResult.OK;
    }
   
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsWindow));
      this.descriptionServer = new System.Windows.Forms.Label();
      this.textServer = new System.Windows.Forms.TextBox();
      this.ok = new System.Windows.Forms.Button();
      this.cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // descriptionServer
      // 
      this.descriptionServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
      resources.ApplyResources(this.descriptionServer, "descriptionServer");
      this.descriptionServer.Name = "descriptionServer";
      // 
      // textServer
      // 
      resources.ApplyResources(this.textServer, "textServer");
      this.textServer.Name = "textServer";
      // 
      // ok
      // 
      this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
      resources.ApplyResources(this.ok, "ok");
      this.ok.Name = "ok";
      this.ok.UseVisualStyleBackColor = true;
      this.ok.Click += new System.EventHandler(this.ok_Click);
      // 
      // cancel
      // 
      this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.cancel, "cancel");
      this.cancel.Name = "cancel";
      this.cancel.UseVisualStyleBackColor = true;
      // 
      // OptionsWindow
      // 
      this.AcceptButton = this.ok;
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
      this.CancelButton = this.cancel;
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.cancel);
      this.Controls.Add(this.ok);
      this.Controls.Add(this.textServer);
      this.Controls.Add(this.descriptionServer);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OptionsWindow";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion
  }
}
