/*
 * Hosts a multi-step wizard in a fixed dialog: pages are registered by name, shown one at a time
 * inside a host panel, and listed as step labels down the side with the current step in bold.
 * ShowPageAsync is the single path for changing pages; it activates the page, refreshes the title
 * and description, picks a button state from the page's position and the wizard type, and re-lays
 * out the buttons. Next pushes the current page name on a stack and shows the page's NextPage,
 * Previous pops that stack, and Finish closes the form once the page agrees. The auto-start
 * checkbox mirrors a per-wizard-type registry flag in inverted form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Valmebex.Ux.Wizards
{
  public class WizardFormBase : Form
  {
    /// <summary>
    /// Holds the 15 designer step labels in display order; UpdateLabels fills them by index, so
    /// index i shows the step of the i-th registered page.
    /// </summary>
    protected List<Label> _stepLabels = new List<Label>();
    /// <summary>
    /// Keyed by page name; its enumeration order drives both the step labels and the first, second
    /// and last page checks in ShowPageAsync.
    /// </summary>
    protected Dictionary<string,WizardPageBase> _pageDictionary = new Dictionary<string,WizardPageBase>();
    /// <summary>
    /// Shared string map handed out through Context.
    /// </summary>
    protected Dictionary<string,string> _context = new Dictionary<string,string>();

    /// <summary>
    /// Names of pages left through Next, so Previous can return to them in reverse order.
    /// </summary>
    protected Stack<string> _pageStack = new Stack<string>();
    private WizardType _wizardType;
    /// <summary>
    /// Read only by the Tsm second-page case in ShowPageAsync; the Next and Previous handlers set
    /// it before navigating.
    /// </summary>
    private LastNavigation _lastNavigation;
    public enum WizardType {Local, Tsm, Scheduler, VssDiagnostics, ExchangeMR};
    public enum WizardButtonsState {First, FirstNoNext, Middle, MiddleNoNext, MiddlePending, Last};
    public enum LastNavigation {None, Next, Previous };

    /// <summary>
    /// InitializeComponent must run first, because NlsAdjustments and the label list read designer
    /// controls. Every step label starts hidden until UpdateLabels reveals one per page. For Tsm
    /// the checkbox shows the inverse of the registry auto-start flag; setting Checked can raise
    /// CheckedChanged, which writes the same value back. Unlisted types return early with the
    /// designer's checkbox visibility.
    /// </summary>
    public WizardFormBase(WizardType wt)
    {
      _wizardType = wt;
      this.InitializeComponent();

      this.NlsAdjustments();

      _stepLabels.AddRange(new List<Label>() {this.labelStep1,this.labelStep2,this.labelStep3,this.labelStep4,this.labelStep5,this.labelStep6,this.labelStep7,this.labelStep8,this.labelStep9,this.labelStep10,this.labelStep11,this.labelStep12,this.labelStep13,this.labelStep14,this.labelStep15});
      foreach (Label l in _stepLabels)
        l.Visible = false;

      // do not auto start checkbox default states
      switch (_wizardType)
      {
        default:
          return;
        case WizardType.Local:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
        case WizardType.ExchangeMR:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
        case WizardType.Tsm:
          var Registry = new Valmebex.Common.RegistryUtils();
          var oemLayer = new Dp.Client.OemLayer();
          // The checkbox is offered only when the OEM layer's visibility is not Hide.
          var isOemEligible = (oemLayer.Visibility != Dp.Client.OemLayerBase.OemVisibility.Hide);
          this.checkBoxDoNotAutoStartWizard.Checked = !Registry.AutoStartConfigurationWizardTsm;
          this.checkBoxDoNotAutoStartWizard.Visible = isOemEligible;
          return;
        case WizardType.Scheduler:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
        case WizardType.VssDiagnostics:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
      }
    }

    /// <summary>
    /// Fixes the description label at 700 wide and two lines tall plus 2, for example a 13-pixel
    /// label becomes 28. ExchangeMR also gives labelStep2 a fixed 180-wide, two-line box, while
    /// other types keep it auto-sized.
    /// </summary>
    private void NlsAdjustments()
    {
      this.labelDescription.AutoSize = false;
      this.labelDescription.Size = new Size(700, this.labelDescription.Size.Height * 2 + 2);

      if (WizardType.ExchangeMR == this._wizardType)
      {
        this.labelStep2.AutoSize = false;
        this.labelStep2.Size = new Size(180, this.labelStep1.Size.Height * 2);
      }
      else
      {
        this.labelStep2.AutoSize = true;
        this.labelStep2.Size = new Size(14, this.labelStep1.Size.Height);
      }
    }

    /// <summary>
    /// Places Next and Finish each 6 pixels left of Cancel, then Previous 6 pixels left of
    /// whichever of them is in use. For example, with Cancel at X 700 and a 75-wide Next, Next goes
    /// to 619 and a 75-wide Previous to 538. Previous aligns to Finish only when Finish is visible
    /// and Next is hidden, which is the Last state.
    /// </summary>
    private void NlsAdjustments(bool indent)
    {
      var spaceBetween = 6;
      var x1 = this.buttonCancel.Location.X - this.buttonNext.Size.Width - spaceBetween;
      this.buttonNext.Location = new Point(x1, this.buttonNext.Location.Y);

      var x2 = this.buttonCancel.Location.X - this.buttonFinish.Size.Width - spaceBetween;
      this.buttonFinish.Location = new Point(x2, this.buttonFinish.Location.Y);

      var x3 = this.buttonFinish.Visible && (!this.buttonNext.Visible) ?
        this.buttonFinish.Location.X - this.buttonPrevious.Size.Width - spaceBetween :
        this.buttonNext.Location.X - this.buttonPrevious.Size.Width - spaceBetween;
      this.buttonPrevious.Location = new Point(x3, this.buttonPrevious.Location.Y);

      var langThree = Valmebex.Common.I18N.GetThreeLetterWindowsLanguageNameForUI().ToLowerInvariant();

      // For non-English UI on Local and Tsm wizards, panel2 is hidden; under French the page host
      // is moved, and both layouts end at X 793 (263 + 530 and 223 + 570), so indenting shifts the
      // left edge 40 pixels without moving the right edge.
      if (!Valmebex.Common.I18N.EnglishLocale())
      {
        if ((_wizardType == WizardType.Local) || (WizardType.Tsm == _wizardType))
        {
          panel2.Visible = false;
          if (langThree.Equals("fra"))
          {
            if (indent)
            {
              panelPageHost.Location = new Point(263, 99);
              panelPageHost.Size = new Size(530, 410);
            }
            else
            {
              panelPageHost.Location = new Point(223, 99);
              panelPageHost.Size = new Size(570, 410);
            }
          }
        }
      }
    }

    /// <summary>
    /// Set by ShowPageAsync or SetCurrentPage; every button handler dereferences it, so a page must
    /// be shown before the user can click.
    /// </summary>
    public WizardPageBase CurrentPage { get; set; }

    /// <summary>
    /// Dictionary.Add throws on a duplicate name before the page reaches the host panel, so a
    /// rejected page is never hosted.
    /// </summary>
    public void AddPage(string pageName, WizardPageBase page)
    {
      _pageDictionary.Add(pageName, page);
      this.panelPageHost.Controls.Add(page);
    }

    public Dictionary<string,string> Context {
      get
      {
        return this._context;
      }
    }

    /// <summary>
    /// Call after every AddPage. Precondition: no more than 15 pages, the number of step labels;
    /// labels beyond the page count stay hidden.
    /// </summary>
    public void UpdateLabels()
    {
      var i =0;
      foreach (var kvp in _pageDictionary)
      {
        _stepLabels[i].Text = kvp.Value.Step;
        _stepLabels[i].Visible = true;
        i++;
      }
    }

    public void SetCurrentPage(WizardPageBase page)
    {
      this.CurrentPage = page;
    }

    /// <summary>
    /// An unknown name throws before the try block, so it surfaces through the returned task
    /// instead of being traced; any later exception is traced and swallowed, which skips the
    /// remaining UI updates.
    /// </summary>
    public async System.Threading.Tasks.Task ShowPageAsync(string pageName)
    {
      if (!_pageDictionary.ContainsKey(pageName))
        throw new ArgumentOutOfRangeException("pageName", string.Format("Invalid pageName {0}", pageName));

      try
      {

        // Every page is hidden first, and the chosen one is shown only after both activation calls
        // finish, so one page is visible at a time.
        this.CurrentPage = _pageDictionary[pageName];
        foreach (var kvp in _pageDictionary)
        {
          kvp.Value.Visible = false;
        }

        this.CurrentPage.SetActive();
        await this.CurrentPage.SetActiveAsync();
        this.CurrentPage.Visible = true;

        // Bolding clears every label, then bolds each one whose text matches the page's Step
        // ignoring case; pages that share a Step text therefore bold the same label.
        foreach (Label l in this._stepLabels)
          if (l.Font.Bold)
            l.Font = new Font(l.Font, l.Font.Style & ~FontStyle.Bold);

        foreach (Label l in this._stepLabels)
          if (l.Text.ToLower().CompareTo(this._pageDictionary[pageName].Step.ToLower()) == 0)
            l.Font = new Font(l.Font, l.Font.Style | FontStyle.Bold);

        this.labelTitle.Text = this.CurrentPage.Title;
        this.labelDescription.Text = this.CurrentPage.Description;

        // First, last and second come from the dictionary's enumeration order. First and last are
        // tested before second, so in a two-page wizard the second page gets the Last state.
        var lastPage = this._pageDictionary.Last();
        var firstPage = this._pageDictionary.First();
        var secondPage = this._pageDictionary.ElementAt(1);

        if (firstPage.Key.CompareTo(pageName) == 0)
      {
        // on first page
        this.SetButtons(WizardButtonsState.First);
        // Scheduler and VssDiagnostics never show the checkbox. For Local and Tsm it is re-read
        // from the registry on each return to the first page; ExchangeMR follows the OEM
        // visibility without changing its checked state.
        if ((WizardType.Scheduler == this._wizardType) || (WizardType.VssDiagnostics == this._wizardType))
          this.checkBoxDoNotAutoStartWizard.Visible = false;
        else
        {
          var oemLayer = new Dp.Client.OemLayer();
          // The checkbox is shown unless the OEM visibility is Hide.
          var isOemEligible = (oemLayer.Visibility != Dp.Client.OemLayerBase.OemVisibility.Hide);
          var Registry = new Valmebex.Common.RegistryUtils();

          this.checkBoxDoNotAutoStartWizard.Visible = isOemEligible;
          if (_wizardType == WizardType.Local)
            this.checkBoxDoNotAutoStartWizard.Checked = !Registry.AutoStartConfigurationWizardLocal;
          else if (WizardType.Tsm == this._wizardType)
            this.checkBoxDoNotAutoStartWizard.Checked = !Registry.AutoStartConfigurationWizardTsm;
          }
        }
        else if (lastPage.Key.CompareTo(pageName) == 0)
        {
          // on last page
          this.SetButtons(WizardButtonsState.Last);
          this.checkBoxDoNotAutoStartWizard.Visible = false;
        }
        else if ((WizardType.VssDiagnostics == this._wizardType) && (secondPage.Key.CompareTo(pageName) == 0))
        {
          // MiddleNoNext applies only when the page really is a VssDiagnosticsPage2 reporting
          // Failed; any other page type here gets Middle.
          var vssDiagsPage2 = this.CurrentPage as VssDiagnosticsPage2;

          if ((vssDiagsPage2 != null) && (vssDiagsPage2.Failed))
          {
            // Past initial page, initialization of VSS data capture has failed
            this.SetButtons(WizardButtonsState.MiddleNoNext);
          }
          else
          {
            this.SetButtons(WizardButtonsState.Middle);
          }
          this.checkBoxDoNotAutoStartWizard.Visible = false;
        }
        else if ((WizardType.Tsm == this._wizardType) && 
          (secondPage.Key.CompareTo(pageName) == 0))
        {   
          // we are TSM, second page.. next button is disabled when arriving here by moving forward
          if (_lastNavigation == LastNavigation.Next)
          {
            this.SetButtons(WizardButtonsState.MiddleNoNext);
            this.checkBoxDoNotAutoStartWizard.Visible = false;
          }
          else
          {
            this.SetButtons(WizardButtonsState.Middle);
            this.checkBoxDoNotAutoStartWizard.Visible = false;
          }
        }
        else
        {
          // on middle page
          this.SetButtons(WizardButtonsState.Middle);
          this.checkBoxDoNotAutoStartWizard.Visible = false;
        }

        // Runs after SetButtons so that Previous is placed using the new Next and Finish
        // visibility; only the page keyed "page1" gets the indented host layout.
        if (pageName.Equals("page1"))
          this.NlsAdjustments(true);
        else
          this.NlsAdjustments(false);
      }
      catch (Exception x)
      {
        Valmebex.Diagnostics.Tracing.Tm.TraceException(Valmebex.Diagnostics.Tracing.Tm.TraceFm, x);
      }
    }

    public bool IsVisibleButtonPrev
    {
      get
      {
        return this.buttonPrevious.Visible;
      }
      set
      {
        this.buttonPrevious.Visible = value;
      }
    }

    public bool IsEnabledButtonPrev
    {
      get
      {
        return this.buttonPrevious.Enabled;
      }
      set
      {
        this.buttonPrevious.Enabled = value;
      }
    }

    public bool IsVisibleButtonNext
    {
      get
      {
        return this.buttonNext.Visible;
      }
      set
      {
        this.buttonNext.Visible = value;
      }
    }

    public bool IsEnabledButtonNext
    {
      get
      {
        return this.buttonNext.Enabled;
      }
      set
      {
        this.buttonNext.Enabled = value;
      }
    }

    public bool IsVisibleButtonFinish
    {
      get
      {
        return this.buttonFinish.Visible;
      }
      set
      {
        this.buttonFinish.Visible = value;
      }
    }

    public bool IsEnabledButtonFinish
    {
      get
      {
        return this.buttonFinish.Enabled;
      }
      set
      {
        this.buttonFinish.Enabled = value;
      }
    }

    /// <summary>
    /// Each state sets all five buttons, so the result does not depend on the previous state. Close
    /// is hidden and disabled in every state, MiddlePending is the only state that also disables
    /// Cancel, and an unknown value leaves the buttons unchanged.
    /// </summary>
    public void SetButtons(WizardButtonsState state)
    {
      switch (state)
      {
        default:
          break;
        case WizardButtonsState.First:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = false;
          this.buttonNext.Visible = true;
          this.buttonNext.Enabled = true;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = true;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = false;
          this.buttonFinish.Enabled = false;
          break;
        case WizardButtonsState.FirstNoNext:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = false;
          this.buttonNext.Visible = true;
          this.buttonNext.Enabled = false;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = true;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = false;
          this.buttonFinish.Enabled = false;
          break;
        case WizardButtonsState.Middle:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = true;
          this.buttonNext.Visible = true;
          this.buttonNext.Enabled = true;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = true;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = false;
          this.buttonFinish.Enabled = false;
          break;
        case WizardButtonsState.MiddleNoNext:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = true;
          this.buttonNext.Visible = true;
          this.buttonNext.Enabled = false;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = true;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = false;
          this.buttonFinish.Enabled = false;
          break;
        case WizardButtonsState.MiddlePending:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = false;
          this.buttonNext.Visible = true;
          this.buttonNext.Enabled = false;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = false;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = false;
          this.buttonFinish.Enabled = false;
          break;
        case WizardButtonsState.Last:
          this.buttonPrevious.Visible = true;
          this.buttonPrevious.Enabled = true;
          this.buttonNext.Visible = false;
          this.buttonNext.Enabled = false;
          this.buttonCancel.Visible = true;
          this.buttonCancel.Enabled = true;
          this.buttonClose.Visible = false;
          this.buttonClose.Enabled = false;
          this.buttonFinish.Visible = true;
          this.buttonFinish.Enabled = true;
          break;
      
      }
    }

    /// <summary>
    /// Does nothing while the page's Cancel is true. _lastNavigation is set before ShowPageAsync
    /// reads it. Pop needs a name pushed by an earlier Next; the first page keeps Previous
    /// disabled.
    /// </summary>
    protected virtual async void buttonPrevious_Click(object sender, EventArgs e)
    {
      if (!this.CurrentPage.Cancel)
      {
        this._lastNavigation = LastNavigation.Previous;
        this.CurrentPage.OnPrevious();
        var pageName = this._pageStack.Pop();
        await ShowPageAsync(pageName);
      }

    }

    /// <summary>
    /// The async check runs before the synchronous one, and either can veto; the dialog result that
    /// the synchronous check may set is not used here.
    /// </summary>
    protected virtual async void buttonNext_Click(object sender, EventArgs e)
    {
      DialogResult dialogResult = DialogResult.OK;
      
      var isOkayToContinue = await this.CurrentPage.IsOkayToContinueAsync();
      if (isOkayToContinue)
        isOkayToContinue = this.CurrentPage.IsOkayToContinue(ref dialogResult);

      if (isOkayToContinue)
      {
        this._lastNavigation = LastNavigation.Next;
        this.CurrentPage.OnNext();
        // The pushed Name must match the key used in AddPage, or the later Pop leads ShowPageAsync
        // to reject it. NextPage is read after OnNext, so OnNext can still change the destination.
        this._pageStack.Push(this.CurrentPage.Name);
        await ShowPageAsync(this.CurrentPage.NextPage);
      }
    }

    /// <summary>
    /// The result starts as None and takes whatever the page writes through the ref parameter. It
    /// becomes the form's DialogResult only when OnFinish returns true; otherwise the form stays
    /// open on the last page.
    /// </summary>
    protected virtual async void buttonFinish_Click(object sender, EventArgs e)
    {
      DialogResult dialogResult = DialogResult.None;
      var isOkayToContinue = await this.CurrentPage.IsOkayToContinueAsync(); 
      if (isOkayToContinue)
        isOkayToContinue = this.CurrentPage.IsOkayToContinue(ref dialogResult);

      if (isOkayToContinue)
      {
        var isFinished = this.CurrentPage.OnFinish();

        if (isFinished)
        {
          this.DialogResult = dialogResult;
          this.Close();
        }
      }
    }

    protected virtual void buttonHelp_Click(object sender, EventArgs e)
    {
      MessageBox.Show("Help!");
    }

    /// <summary>
    /// Unlike Cancel, this closes with Cancel without calling the page's OnCancel.
    /// </summary>
    protected virtual void buttonClose_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// The page's OnCancel runs before the result is set and the form closes.
    /// </summary>
    protected virtual void buttonCancel_Click(object sender, EventArgs e)
    {
      this.CurrentPage.OnCancel();
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    public Valmebex.Ux.BaseClasses.FmScopeNode MyComputerScopeNode { get; set; }

    /// <summary>
    /// Stores the inverse of the checkbox under the registry flag for the current type; Scheduler
    /// and VssDiagnostics hide the checkbox instead of writing anything.
    /// </summary>
    private void checkBoxDoNotAutoStartWizard_CheckedChanged(object sender, EventArgs e)
    {
      var Registry = new Valmebex.Common.RegistryUtils();
      switch (this._wizardType)
      {
        default:
          return;
        case WizardType.Local:
          Registry.AutoStartConfigurationWizardLocal = !this.checkBoxDoNotAutoStartWizard.Checked;
          return;
        case WizardType.ExchangeMR:
          Registry.AutoStartConfigurationWizardExchangeMR = !this.checkBoxDoNotAutoStartWizard.Checked;
          return;
        case WizardType.Tsm:
          Registry.AutoStartConfigurationWizardTsm = !this.checkBoxDoNotAutoStartWizard.Checked;
          return;
        case WizardType.Scheduler:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
        case WizardType.VssDiagnostics:
          this.checkBoxDoNotAutoStartWizard.Visible = false;
          return;
      }
    }

    /// <summary>
    /// Passes this form to ReparentScreenshotModelessDialog on load; the closing handler passes
    /// null, so the two calls pair over the form's lifetime.
    /// </summary>
    private void WizardFormBase_Load(object sender, EventArgs e)
    {
      Valmebex.Ux.Parts.Root.ScopeNodeManager.ReparentScreenshotModelessDialog(this);
    }

    /// <summary>
    /// Runs on every close, whatever the wizard type, so unloadExchangePowershell is also called
    /// for wizards that are not ExchangeMR.
    /// </summary>
    private void WizardFormBase_FormClosing(object sender, FormClosingEventArgs e)
    {
      Valmebex.Ux.Parts.Root.ScopeNodeManager.ReparentScreenshotModelessDialog(null);
      Dp.Client.ExchangeManagerBase.unloadExchangePowershell();
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Disposes components only when it is non-null, then lets the base form release its controls.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardFormBase));
      this.panel1 = new System.Windows.Forms.Panel();
      this.buttonNext = new System.Windows.Forms.Button();
      this.buttonClose = new System.Windows.Forms.Button();
      this.panel2 = new System.Windows.Forms.Panel();
      this.buttonPrevious = new System.Windows.Forms.Button();
      this.panel3 = new System.Windows.Forms.Panel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.labelDescription = new System.Windows.Forms.Label();
      this.labelTitle = new System.Windows.Forms.Label();
      this.labelStep1 = new System.Windows.Forms.Label();
      this.labelStep2 = new System.Windows.Forms.Label();
      this.labelStep3 = new System.Windows.Forms.Label();
      this.labelStep4 = new System.Windows.Forms.Label();
      this.labelStep5 = new System.Windows.Forms.Label();
      this.labelStep6 = new System.Windows.Forms.Label();
      this.labelStep7 = new System.Windows.Forms.Label();
      this.panelPageHost = new System.Windows.Forms.Panel();
      this.labelStep8 = new System.Windows.Forms.Label();
      this.labelStep9 = new System.Windows.Forms.Label();
      this.labelStep10 = new System.Windows.Forms.Label();
      this.labelStep11 = new System.Windows.Forms.Label();
      this.labelStep12 = new System.Windows.Forms.Label();
      this.labelStep13 = new System.Windows.Forms.Label();
      this.labelStep14 = new System.Windows.Forms.Label();
      this.labelStep15 = new System.Windows.Forms.Label();
      this.buttonFinish = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.checkBoxDoNotAutoStartWizard = new System.Windows.Forms.CheckBox();
      this.panel3.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // buttonNext
      // 
      resources.ApplyResources(this.buttonNext, "buttonNext");
      this.buttonNext.Name = "buttonNext";
      this.buttonNext.UseVisualStyleBackColor = true;
      this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
      // 
      // buttonClose
      // 
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.UseVisualStyleBackColor = true;
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // panel2
      // 
      this.panel2.BackColor = System.Drawing.SystemColors.ActiveBorder;
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Name = "panel2";
      // 
      // buttonPrevious
      // 
      resources.ApplyResources(this.buttonPrevious, "buttonPrevious");
      this.buttonPrevious.Name = "buttonPrevious";
      this.buttonPrevious.UseVisualStyleBackColor = true;
      this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
      // 
      // panel3
      // 
      this.panel3.BackColor = System.Drawing.SystemColors.ControlLightLight;
      this.panel3.Controls.Add(this.pictureBox1);
      this.panel3.Controls.Add(this.labelDescription);
      this.panel3.Controls.Add(this.labelTitle);
      resources.ApplyResources(this.panel3, "panel3");
      this.panel3.Name = "panel3";
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // labelDescription
      // 
      resources.ApplyResources(this.labelDescription, "labelDescription");
      this.labelDescription.Name = "labelDescription";
      // 
      // labelTitle
      // 
      resources.ApplyResources(this.labelTitle, "labelTitle");
      this.labelTitle.Name = "labelTitle";
      // 
      // labelStep1
      // 
      resources.ApplyResources(this.labelStep1, "labelStep1");
      this.labelStep1.Name = "labelStep1";
      // 
      // labelStep2
      // 
      resources.ApplyResources(this.labelStep2, "labelStep2");
      this.labelStep2.Name = "labelStep2";
      // 
      // labelStep3
      // 
      resources.ApplyResources(this.labelStep3, "labelStep3");
      this.labelStep3.Name = "labelStep3";
      // 
      // labelStep4
      // 
      resources.ApplyResources(this.labelStep4, "labelStep4");
      this.labelStep4.Name = "labelStep4";
      // 
      // labelStep5
      // 
      resources.ApplyResources(this.labelStep5, "labelStep5");
      this.labelStep5.Name = "labelStep5";
      // 
      // labelStep6
      // 
      resources.ApplyResources(this.labelStep6, "labelStep6");
      this.labelStep6.Name = "labelStep6";
      // 
      // labelStep7
      // 
      resources.ApplyResources(this.labelStep7, "labelStep7");
      this.labelStep7.Name = "labelStep7";
      // 
      // panelPageHost
      // 
      resources.ApplyResources(this.panelPageHost, "panelPageHost");
      this.panelPageHost.Name = "panelPageHost";
      // 
      // labelStep8
      // 
      resources.ApplyResources(this.labelStep8, "labelStep8");
      this.labelStep8.Name = "labelStep8";
      // 
      // labelStep9
      // 
      resources.ApplyResources(this.labelStep9, "labelStep9");
      this.labelStep9.Name = "labelStep9";
      // 
      // labelStep10
      // 
      resources.ApplyResources(this.labelStep10, "labelStep10");
      this.labelStep10.Name = "labelStep10";
      // 
      // labelStep11
      // 
      resources.ApplyResources(this.labelStep11, "labelStep11");
      this.labelStep11.Name = "labelStep11";
      // 
      // labelStep12
      // 
      resources.ApplyResources(this.labelStep12, "labelStep12");
      this.labelStep12.Name = "labelStep12";
      // 
      // labelStep13
      // 
      resources.ApplyResources(this.labelStep13, "labelStep13");
      this.labelStep13.Name = "labelStep13";
      // 
      // labelStep14
      // 
      resources.ApplyResources(this.labelStep14, "labelStep14");
      this.labelStep14.Name = "labelStep14";
      // 
      // labelStep15
      // 
      resources.ApplyResources(this.labelStep15, "labelStep15");
      this.labelStep15.Name = "labelStep15";
      // 
      // buttonFinish
      // 
      resources.ApplyResources(this.buttonFinish, "buttonFinish");
      this.buttonFinish.Name = "buttonFinish";
      this.buttonFinish.UseVisualStyleBackColor = true;
      this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // checkBoxDoNotAutoStartWizard
      // 
      resources.ApplyResources(this.checkBoxDoNotAutoStartWizard, "checkBoxDoNotAutoStartWizard");
      this.checkBoxDoNotAutoStartWizard.Name = "checkBoxDoNotAutoStartWizard";
      this.checkBoxDoNotAutoStartWizard.UseVisualStyleBackColor = true;
      this.checkBoxDoNotAutoStartWizard.CheckedChanged += new System.EventHandler(this.checkBoxDoNotAutoStartWizard_CheckedChanged);
      // 
      // WizardFormBase
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ControlBox = false;
      this.Controls.Add(this.checkBoxDoNotAutoStartWizard);
      this.Controls.Add(this.panelPageHost);
      this.Controls.Add(this.labelStep15);
      this.Controls.Add(this.labelStep14);
      this.Controls.Add(this.labelStep7);
      this.Controls.Add(this.labelStep13);
      this.Controls.Add(this.labelStep6);
      this.Controls.Add(this.labelStep12);
      this.Controls.Add(this.labelStep5);
      this.Controls.Add(this.labelStep11);
      this.Controls.Add(this.labelStep4);
      this.Controls.Add(this.labelStep10);
      this.Controls.Add(this.labelStep3);
      this.Controls.Add(this.labelStep9);
      this.Controls.Add(this.labelStep2);
      this.Controls.Add(this.labelStep8);
      this.Controls.Add(this.labelStep1);
      this.Controls.Add(this.panel3);
      this.Controls.Add(this.panel2);
      this.Controls.Add(this.buttonPrevious);
      this.Controls.Add(this.buttonNext);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonClose);
      this.Controls.Add(this.buttonFinish);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "WizardFormBase";
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardFormBase_FormClosing);
      this.Load += new System.EventHandler(this.WizardFormBase_Load);
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion

    private IContainer components;
    private Panel panel1;
    private Button buttonNext;
    private Button buttonClose;
    private Panel panel2;
    private Button buttonPrevious;
    private Panel panel3;
    private Label labelTitle;
    private Label labelStep1;
    private Label labelDescription;
    private Label labelStep2;
    private Label labelStep3;
    private Label labelStep4;
    private Label labelStep5;
    private Label labelStep6;
    private Label labelStep7;
    private Panel panelPageHost;
    private Label labelStep8;
    private Label labelStep9;
    private Label labelStep10;
    private Label labelStep11;
    private Label labelStep12;
    private Label labelStep13;
    private Label labelStep14;
    private Label labelStep15;
    private Button buttonFinish;
    private Button buttonCancel;
    private PictureBox pictureBox1;
    private CheckBox checkBoxDoNotAutoStartWizard;


  }
}
