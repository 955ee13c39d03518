/*
 * Login dialog that fills its title, user name, password and auto-login box from constructor
 * arguments. OK copies the entries back into the public fields and closes with DialogResult.OK.
 * Cancel closes with DialogResult.Cancel and leaves the fields untouched. Help passes the page
 * name stored in the button's Tag to the help manager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;

namespace Lornevia.RemotingServices.RemoteClientMMI
{
  /// <summary>
  /// Log-in dialog for a remote application.
  /// </summary>
  public class RemoteUserForm : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.TextBox textPassword;
    private System.Windows.Forms.TextBox textUserName;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// These are set only when OK is pressed; otherwise they keep null or 0.
    /// </summary>
    public string password;
    public string userName;
    public int autoLogin;
    
    private System.Windows.Forms.Button buttonHelp;
    private System.Windows.Forms.CheckBox checkBoxAutoLogin;

    /// <summary>
    /// Assigned only by the five-argument constructor.
    /// </summary>
    IHelpMgr helpManager;

    public RemoteUserForm()
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();
    }

    public RemoteUserForm(string applicationName, string currentUserName, string currentPassword, IHelpMgr hlpManager, int autoL)
    {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // Update form according to input
      Text = "Log in: " + applicationName;
      textUserName.Text = currentUserName;
      textPassword.Text = currentPassword;

      // Any nonzero value checks the box.
      checkBoxAutoLogin.Checked = autoL != 0;

      helpManager = hlpManager;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoteUserForm));
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonOk = new System.Windows.Forms.Button();
      this.textPassword = new System.Windows.Forms.TextBox();
      this.textUserName = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.buttonHelp = new System.Windows.Forms.Button();
      this.checkBoxAutoLogin = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // textPassword
      // 
      resources.ApplyResources(this.textPassword, "textPassword");
      this.textPassword.Name = "textPassword";
      // 
      // textUserName
      // 
      resources.ApplyResources(this.textUserName, "textUserName");
      this.textUserName.Name = "textUserName";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // buttonHelp
      // 
      resources.ApplyResources(this.buttonHelp, "buttonHelp");
      this.buttonHelp.Name = "buttonHelp";
      this.buttonHelp.Tag = "ek6_para_log_in.html";
      this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
      // 
      // checkBoxAutoLogin
      // 
      resources.ApplyResources(this.checkBoxAutoLogin, "checkBoxAutoLogin");
      this.checkBoxAutoLogin.Name = "checkBoxAutoLogin";
      // 
      // RemoteUserForm
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.checkBoxAutoLogin);
      this.Controls.Add(this.buttonHelp);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.textPassword);
      this.Controls.Add(this.textUserName);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RemoteUserForm";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    //---------------------------------------------------
    private void buttonOk_Click(object sender, System.EventArgs e)
    {
      password = textPassword.Text;
      userName = textUserName.Text;
      // Stored as 1 or 0, matching the integer that the constructor accepts.
      autoLogin = (checkBoxAutoLogin.Checked ? 1 : 0);
      DialogResult = DialogResult.OK;
      Close();
    }
    //---------------------------------------------------
    private void buttonCancel_Click(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    //---------------------------------------------------
    private void buttonHelp_Click(object sender, System.EventArgs e)
    {
      // The help page name comes from the clicked button's Tag, which InitializeComponent sets.
      helpManager.ShowHelp(this, ((Button)sender).Tag.ToString());    
    }
  }
}
