/*
 * Hosts four schedule option controls (hourly, daily, weekly, monthly) in one panel and shows only
 * the one whose radio button is picked, next to an optional run-as account. SetActive reads the
 * wizard's shared Context dictionary into the option controls and account boxes. IsOkayToContinue
 * validates those values and writes the chosen period, dates, times, repeat count, days, months
 * and account back into the same Context keys. Each radio button carries a PropPage value in its
 * Tag, and their shared handler calls ShowPage, which hides every registered control and shows the
 * matching one. The constructor must register the pages before any radio button is checked,
 * because checking one already calls ShowPage.
 */
namespace Valmebex.Ux.Wizards
{
    using System;
    using System.Resources;
    using System.Windows.Forms;

    using Valmebex.Diagnostics.Tracing;
    using Valmebex.Resources.Messages;
    using Valmebex.Security;
    using Valmebex.Ux.Parts.Root;
    using Valmebex.Ux.Parts.Wizards;
    using Valmebex.Ux.Parts.Forms;
    using Valmebex.Ux.Parts.Wizards.LocalSchedulerCommon;
    using Valmebex.Model;

    #region Public Classes

    public partial class LocalSchedulerPage2 : WizardPageBase
    {
        #region Private Fields

        /// <summary>
        /// Holds the PropPage taken from the Tag of the last radio button whose CheckedChanged
        /// fired.
        /// </summary>
        private PropPage _currentItem;

        #endregion

        #region Public Properties

        /// <summary>
        /// Keys of the page dictionary and the values stored in each radio button's Tag, so a
        /// button maps straight to its options control.
        /// </summary>
        public enum PropPage    
        {                       
            Hourly,             
            Daily,              
            Weekly,             
            Monthly
        }


        #endregion

        #region Public Constructors

        /// <summary>
        /// InitializeComponent has to run first, because InitializePage uses the panel and radio
        /// buttons it creates.
        /// </summary>
        public LocalSchedulerPage2()
        {
            InitializeComponent();

            InitializePage();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Registers the four option controls, labels the buttons, tags them, wires their handler
        /// and then selects Daily.
        /// </summary>
        private void InitializePage()
        {
            // AddPage uses Dictionary.Add, so registering the same PropPage twice throws
            // ArgumentException.
            AddPage(PropPage.Hourly, new UserWizardSchedulerHourlyOptions());
            AddPage(PropPage.Daily, new UserWizardSchedulerDailyOptions());
            AddPage(PropPage.Weekly, new UserWizardSchedulerWeeklyOptions());
            AddPage(PropPage.Monthly, new UserWizardSchedulerMonthlyOptions());

            this.radioButtonHourly.Text = FmString.Hourly;
            this.radioButtonDaily.Text = FmString.Daily;
            this.radioButtonWeekly.Text = FmString.Weekly;
            this.radioButtonMonthly.Text = FmString.Monthly;

            this.radioButtonHourly.Tag = PropPage.Hourly;
            this.radioButtonDaily.Tag = PropPage.Daily;
            this.radioButtonWeekly.Tag = PropPage.Weekly;
            this.radioButtonMonthly.Tag = PropPage.Monthly;

            // The handler is attached before any button is checked, so the Daily check below
            // already goes through ShowPage.
            this.radioButtonHourly.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            this.radioButtonDaily.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            this.radioButtonWeekly.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
            this.radioButtonMonthly.CheckedChanged += new EventHandler(radioButton_CheckedChanged);

            // Raises CheckedChanged, which shows the Daily options control and makes it
            // CurrentPage during construction.
            this.radioButtonDaily.Checked = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns null for an unregistered key instead of throwing. Callers cast the result with
        /// as, so a control of another type also comes back as null.
        /// </summary>
        public UserControl GetPage(PropPage pageName)
        {
            UserControl page = null;

            if (_pageDictionary.ContainsKey(pageName))
            {
                page = _pageDictionary[pageName];
            }
            return page;
        }

        /// <summary>
        /// Adds the control to the dictionary and to panelPageHost. Its Visible flag is left alone
        /// until ShowPage runs.
        /// </summary>
        public void AddPage(PropPage pageName, UserControl page)
        {
            _pageDictionary.Add(pageName, page);

            this.panelPageHost.Controls.Add(page);
        }

        /// <summary>
        /// Only sets the property. It does not change which control is visible and does not call
        /// SetActive on it.
        /// </summary>
        public void SetCurrentPage(UserControl page)
        {
            CurrentPage = page;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a key that was never added with AddPage.
        /// </summary>
        public void ShowPage(PropPage pageName)
        {
            if (!_pageDictionary.ContainsKey(pageName))
            {
                throw new ArgumentOutOfRangeException("pageName", string.Format("Invalid pageName {0}", pageName));
            }

            CurrentPage = _pageDictionary[pageName];

            // Hides every registered control, including the new one, and then shows only the new
            // one, so exactly one is visible afterwards.
            foreach (var item in _pageDictionary)
            {
                item.Value.Visible = false;
            }

            CurrentPage.Visible = true;

            ((ISchedulerTiming)CurrentPage).SetActive();
        }

        #endregion

        #region WizardPageBase Methods

        /// <summary>
        /// Works in two phases. The account boxes are filled from Context and any failure there is
        /// traced. Then, unless Context["change"] is "false", one radio button is selected from
        /// "scheduleType" and its options control is filled from the remaining Context keys.
        /// </summary>
        public override void SetActive()
        {
            // Looked up with as, so each variable is null if the registered control is of another
            // type.
            UserWizardSchedulerHourlyOptions hourlyOptions = GetPage(PropPage.Hourly) as UserWizardSchedulerHourlyOptions;
            UserWizardSchedulerDailyOptions dailyOptions = GetPage(PropPage.Daily) as UserWizardSchedulerDailyOptions;
            UserWizardSchedulerWeeklyOptions weeklyOptions = GetPage(PropPage.Weekly) as UserWizardSchedulerWeeklyOptions;
            UserWizardSchedulerMonthlyOptions monthlyOptions = GetPage(PropPage.Monthly) as UserWizardSchedulerMonthlyOptions;

            try
            {

                #region account information

                // bool.Parse accepts "true" or "false" in any case. Any other value throws into
                // the catch below, and HandleControls is then skipped for this call.
                checkBoxRunAs.Checked = bool.Parse(WizardForm.Context["runas"]);

                if (!checkBoxRunAs.Checked)
                {
                    // With run-as off, the box is only filled when it is empty, so text already in
                    // it is kept.
                    if ((textBoxUserName.Text.Length == 0))
                    {
                        // A blank name or the word "init" in any case falls back to the current
                        // Windows account. For example, domain BUILD and user Svc give
                        // "build\svc".
                        if ((string.IsNullOrWhiteSpace(WizardForm.Context["username"]) || "init".Equals(WizardForm.Context["username"], StringComparison.InvariantCultureIgnoreCase)))
                        {
                            textBoxUserName.Text = string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName).ToLower();
                        }
                        else
                        {
                            textBoxUserName.Text = WizardForm.Context["username"];
                        }
                    }
                }
                else
                {
                    // With run-as on, the Context user name replaces whatever the box holds.
                    textBoxUserName.Text = WizardForm.Context["username"];
                }

                // Enables the user name and password boxes only when run-as is checked.
                HandleControls();

                #endregion
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            // An exact, case-sensitive match on "false" switches all four option controls out of
            // change mode and returns. The radio buttons and date values are left as they are.
            if (WizardForm.Context["change"].Equals("false"))
            {
                hourlyOptions.ChangeMode = false;
                weeklyOptions.ChangeMode = false;
                dailyOptions.ChangeMode = false;
                monthlyOptions.ChangeMode = false;
                return;
            }

            // All buttons are enabled and then unchecked, so the branch below leaves exactly one
            // of them checked.
            radioButtonHourly.Enabled = true;
            radioButtonDaily.Enabled = true;
            radioButtonWeekly.Enabled = true;
            radioButtonMonthly.Enabled = true;

            // CheckedChanged fires on unchecking too, and the handler shows the sender's page
            // without looking at Checked. Clearing a checked button therefore still runs ShowPage.
            radioButtonHourly.Checked = false;
            radioButtonDaily.Checked = false;
            radioButtonWeekly.Checked = false;
            radioButtonMonthly.Checked = false;

            bool isValueValid = true;
            int value = 0;

            try
            {
                string scheduleType = WizardForm.Context["scheduleType"];

                // The value is trimmed and lower-cased with the invariant culture, so " Weekly "
                // matches. Anything unrecognised is traced and falls back to Daily.
                if (scheduleType.Trim().ToLowerInvariant().Equals("hourly"))
                {
                    radioButtonHourly.Enabled = true;
                    radioButtonHourly.Checked = true;
                }
                else if (scheduleType.Trim().ToLowerInvariant().Equals("daily"))
                {
                    radioButtonDaily.Enabled = true;
                    radioButtonDaily.Checked = true;
                }
                else if (scheduleType.Trim().ToLowerInvariant().Equals("weekly"))
                {
                    radioButtonWeekly.Enabled = true;
                    radioButtonWeekly.Checked = true;
                }
                else if (scheduleType.Trim().ToLowerInvariant().Equals("monthly"))
                {
                    radioButtonMonthly.Enabled = true;
                    radioButtonMonthly.Checked = true;
                }
                else
                {
                    Tm.TraceError(Tm.TraceFm, 0, "Incorrect schedule type {0}", scheduleType);
                    radioButtonDaily.Enabled = true;
                    radioButtonDaily.Checked = true;
                }

                if (radioButtonHourly.Checked)
                {
                    hourlyOptions.ChangeMode = true;

                    #region start date/time

                    // DateTime.Parse uses the current culture. If a value does not parse, the
                    // catch below traces every schedule key, and the fields after this point stay
                    // unset.
                    hourlyOptions.StartDate = DateTime.Parse(WizardForm.Context["startDate"]);
                    hourlyOptions.StartTime = DateTime.Parse(WizardForm.Context["startTime"]);

                    #endregion

                    #region end time

                    // An absent "endTime" key leaves EndTime unchanged. A present value that
                    // GetTimeSpanFromString cannot read sets it to null.
                    if (WizardForm.Context.ContainsKey("endTime"))
                    {
                        TimeSpan? span = GetTimeSpanFromString(WizardForm.Context["endTime"]);

                        if (span.HasValue)
                        {
                            // The Context value is read as a duration and added to the start time.
                            // For example, start 09:00 and "2h30" give an end of 11:30.
                            hourlyOptions.EndTime = hourlyOptions.StartTime.Add(span.Value);
                        }
                        else
                        {
                            hourlyOptions.EndTime = null;
                        }
                    }

                    #endregion

                    // A value that is not an integer falls back to 1. For example, "3" gives 3 and
                    // "" gives 1.
                    isValueValid = int.TryParse(WizardForm.Context["repeatEvery"], out value);
                    hourlyOptions.RepeatInterval = isValueValid ? value : 1;
                }
                else if (radioButtonDaily.Checked)
                {
                    dailyOptions.ChangeMode = true;

                    #region start date/time

                    dailyOptions.StartDate = DateTime.Parse(WizardForm.Context["startDate"]);
                    dailyOptions.StartTime = DateTime.Parse(WizardForm.Context["startTime"]);

                    #endregion

                    isValueValid = int.TryParse(WizardForm.Context["repeatEvery"], out value);
                    dailyOptions.RepeatInterval = isValueValid ? value : 1;
                }
                else if (radioButtonWeekly.Checked)
                {
                    weeklyOptions.ChangeMode = true;

                    #region start date/time

                    weeklyOptions.StartDate = DateTime.Parse(WizardForm.Context["startDate"]);
                    weeklyOptions.StartTime = DateTime.Parse(WizardForm.Context["startTime"]);

                    #endregion


                    #region days

                    // The raw Context string is passed on as is; SetDays does the parsing.
                    weeklyOptions.SetDays(WizardForm.Context["days"]);

                    #endregion

                    isValueValid = int.TryParse(WizardForm.Context["repeatEvery"], out value);
                    weeklyOptions.RepeatInterval = isValueValid ? value : 1;
                }
                else if (radioButtonMonthly.Checked)
                {
                    monthlyOptions.ChangeMode = true;
                    // RadioCheck is true only when "repeatEvery" is null or empty.
                    monthlyOptions.RadioCheck = string.IsNullOrEmpty(WizardForm.Context["repeatEvery"]);

                    #region start date/time

                    monthlyOptions.StartDate = DateTime.Parse(WizardForm.Context["startDate"]);
                    monthlyOptions.StartTime = DateTime.Parse(WizardForm.Context["startTime"]);

                    #endregion

                    #region days

                    monthlyOptions.SetDays(WizardForm.Context["days"]);

                    #endregion

                    // Unlike the other periods, the monthly interval is assigned as the raw string
                    // without integer parsing.
                    monthlyOptions.RepeatInterval = WizardForm.Context["repeatEvery"];
                    monthlyOptions.SetMonths(WizardForm.Context["months"]);
                }
            }
            catch (Exception ex)
            {
                // Traces each schedule key so the failing input can be rebuilt. "endTime" is only
                // read when present.
                if (WizardForm == null)
                {
                    Valmebex.Diagnostics.Tracing.Tm.TraceError(Tm.TraceFm, 1, "WizardForm is null");
                }
                else
                {
                    Tm.TraceInformation(Tm.TraceFm, "Schedule Type: {0}", WizardForm.Context["scheduleType"]);
                    Tm.TraceInformation(Tm.TraceFm, "StartDate: {0}", WizardForm.Context["startDate"]);
                    Tm.TraceInformation(Tm.TraceFm, "StartTime: {0}", WizardForm.Context["startTime"]);

                    if (WizardForm.Context.ContainsKey("endTime"))
                    {
                        Tm.TraceInformation(Tm.TraceFm, "EndTime: {0}", WizardForm.Context["endTime"]);
                    }

                    Tm.TraceInformation(Tm.TraceFm, "RepeatEvery: {0}", WizardForm.Context["repeatEvery"]);
                    Tm.TraceInformation(Tm.TraceFm, "Days: {0}", WizardForm.Context["days"]);
                    Tm.TraceInformation(Tm.TraceFm, "Months: {0}", WizardForm.Context["months"]);

                    Tm.TraceException(Tm.TraceFm, ex);
                }
            }
        }

        /// <summary>
        /// Reads the first run of digits as hours. Every digit after the first following non-digit
        /// is joined into a second group, and TimeSpan.TryParse then reads "hours:second". Returns
        /// null for blank input, for text that does not parse, or on any exception.
        /// </summary>
        private TimeSpan? GetTimeSpanFromString(string duration)
        {
            TimeSpan? span;

            try
            {
                // Covers null, empty and whitespace-only input, so the text is never empty past
                // this point.
                if (string.IsNullOrWhiteSpace(duration))
                {
                    return null;
                }

                duration = duration.Trim();

                bool isPeriod = false, isSeconds = false;
                string hours = string.Empty, seconds = string.Empty;

                // i starts at -1 and the post-increment in the condition moves it to 0 before the
                // first read, so every index from 0 to Length-1 is visited once.
                int i = -1;
                char[] arr = duration.ToCharArray();
                while (i++ < arr.Length - 1)
                {
                    char item = arr[i];

                    // Leading non-digits are skipped. Once a digit has been seen, any non-digit
                    // switches later digits into the second group.
                    if (!char.IsDigit(item))
                    {
                        if (isPeriod)
                        {
                            isSeconds = true;
                        }
                        continue;
                    }

                    // Digits before the first separator build the hours. For "1:2:3", hours gets
                    // "1" and the second group gets "23".
                    if (char.IsDigit(item) && !isSeconds)
                    {
                        hours += item;
                        isPeriod = true;
                        continue;
                    }

                    if (char.IsDigit(item))
                    {
                        if (isSeconds)
                        {
                            seconds += item;
                        }

                        continue;
                    }
                }

                TimeSpan result;

                // In "h:m" form, TryParse puts the second group in the minutes position, so "2h
                // 30m" becomes "2:30", which is 2 hours 30 minutes.
                if (TimeSpan.TryParse(hours + ":" + seconds, out result))
                {
                    span = result;
                }
                else
                {
                    span = null;
                }

            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
                span = null;
            }

            return span;
        }

        /// <summary>
        /// Returns false, leaving result and the context unchanged, when ParametersAreValid or the
        /// selected options page rejects the values.
        /// </summary>
        public override bool IsOkayToContinue(ref DialogResult result)
        {
            // isValid starts true and only becomes false through ParametersAreValid or the
            // selected control's IsOkayToContinue.
            Tm.TraceEnter(Tm.TraceFm);
            bool isValid = true;

            { // do not remove this block - required for ref close using code analysis

                try
                {
                    isValid = ParametersAreValid();

                    if (isValid)
                    {
                        #region variables

                        // Fields that do not apply to the chosen period stay null. They are still
                        // written below, so they replace earlier Context values with null.
                        SchedulePeriod schedulePeriod = SchedulePeriod.None;
                        string repeat = null;
                        string startDate = null;
                        string startTime = null;
                        string endTime = null;
                        string days = null;
                        string months = null;

                        bool isOk = true;

                        #endregion

                        // Only the checked period's control is asked to confirm and is read. If no
                        // button is checked, isOk stays true and the period None is written.
                        if (radioButtonHourly.Checked)
                        {
                            UserWizardSchedulerHourlyOptions hourlyOptions = (GetPage(PropPage.Hourly) as UserWizardSchedulerHourlyOptions);

                            isOk = hourlyOptions.IsOkayToContinue();

                            if (isOk)
                            {
                                schedulePeriod = SchedulePeriod.Hourly;
                                // ToShortDateString uses the current culture, and "HH:mm" is a
                                // 24-hour clock, so a quarter past two in the afternoon is stored
                                // as "14:15".
                                startDate = hourlyOptions.StartDate.ToShortDateString();
                                startTime = hourlyOptions.StartTime.ToString("HH:mm");
                                // A null EndTime is stored as a null "endTime".
                                endTime = hourlyOptions.EndTime.HasValue ? hourlyOptions.EndTime.Value.ToString("HH:mm") : null;
                                repeat = hourlyOptions.RepeatInterval.ToString();
                            }
                        }
                        else if (radioButtonDaily.Checked)
                        {
                            UserWizardSchedulerDailyOptions dailyOptions = GetPage(PropPage.Daily) as UserWizardSchedulerDailyOptions;

                            isOk = dailyOptions.IsOkayToContinue();

                            if (isOk)
                            {
                                schedulePeriod = SchedulePeriod.Daily;
                                startDate = dailyOptions.StartDate.ToShortDateString();
                                startTime = dailyOptions.StartTime.ToString("HH:mm");
                                repeat = dailyOptions.RepeatInterval.ToString();
                            }
                        }
                        else if (radioButtonWeekly.Checked)
                        {
                            UserWizardSchedulerWeeklyOptions weeklyOptions = GetPage(PropPage.Weekly) as UserWizardSchedulerWeeklyOptions;

                            isOk = weeklyOptions.IsOkayToContinue();

                            if (isOk)
                            {
                                schedulePeriod = SchedulePeriod.Weekly;
                                startDate = weeklyOptions.StartDate.ToShortDateString();
                                startTime = weeklyOptions.StartTime.ToString("HH:mm");
                                repeat = weeklyOptions.RepeatInterval.ToString();
                                days = weeklyOptions.GetDays();
                            }
                        }
                        else if (radioButtonMonthly.Checked)
                        {
                            UserWizardSchedulerMonthlyOptions monthlyOptions = GetPage(PropPage.Monthly) as UserWizardSchedulerMonthlyOptions;

                            isOk = monthlyOptions.IsOkayToContinue();

                            if (isOk)
                            {
                                schedulePeriod = SchedulePeriod.Monthly;
                                startDate = monthlyOptions.StartDate.ToShortDateString();
                                startTime = monthlyOptions.StartTime.ToString("HH:mm");
                                repeat = monthlyOptions.RepeatInterval.ToString();
                                days = monthlyOptions.GetDays();
                                months = monthlyOptions.GetMonths();
                            }
                        }

                        // The Context is only written when both the shared checks and the
                        // control's own check passed.
                        isValid = isOk;

                        if (isValid)
                        {
                            WizardForm.Context["schedulePeriod"] = schedulePeriod.ToString();
                            WizardForm.Context["startDate"] = startDate;
                            WizardForm.Context["startTime"] = startTime;
                            WizardForm.Context["endTime"] = endTime;
                            WizardForm.Context["repeatEvery"] = repeat;
                            WizardForm.Context["days"] = days;
                            WizardForm.Context["months"] = months;

                            #region account information

                            // With run-as off only "runas" is written, so any earlier "username"
                            // and "password" values stay in the Context.
                            if (!checkBoxRunAs.Checked)
                            {
                                WizardForm.Context["runas"] = "false";
                            }
                            else
                            {
                                WizardForm.Context["runas"] = "true";
                                // Both values are trimmed before storing, while the empty-field
                                // check in ValidateAccountInformation looks at the untrimmed text.
                                WizardForm.Context["username"] = textBoxUserName.Text.Trim();
                                WizardForm.Context["password"] = textBoxPassword.Text.Trim();
                            }

                            #endregion

                            Tm.TraceInformation(Tm.TraceFm, "schedule period: {0}", WizardForm.Context["schedulePeriod"]);
                            Tm.TraceInformation(Tm.TraceFm, "start date: {0}", WizardForm.Context["startDate"]);
                            Tm.TraceInformation(Tm.TraceFm, "start time: {0}", WizardForm.Context["startTime"]);
                            Tm.TraceInformation(Tm.TraceFm, "end time: {0}", WizardForm.Context["endTime"]);
                            Tm.TraceInformation(Tm.TraceFm, "repeat every: {0}", WizardForm.Context["repeatEvery"]);

                            Tm.TraceInformation(Tm.TraceFm, "days: {0}", WizardForm.Context["days"]);
                            Tm.TraceInformation(Tm.TraceFm, "months: {0}", WizardForm.Context["months"]);

                            Tm.TraceInformation(Tm.TraceFm, "runas: {0}", WizardForm.Context["runas"]);

                            // result is set to OK only on full success. In every other case the
                            // caller's value is left as it was.
                            result = DialogResult.OK;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // Exceptions are traced and not rethrown, and the method still returns the
                    // current isValid.
                    Tm.TraceException(Tm.TraceFm, ex);
                }

            } // do not remove this block - required for ref close using code analysis

            Tm.TraceReturn(Tm.TraceFm);
            return isValid;
        }

        /// <summary>
        /// Hourly checks the repeat value and the end time, while Daily and Weekly check only the
        /// repeat value; the monthly page has no check here. The account checks follow for every
        /// period.
        /// </summary>
        private bool ParametersAreValid()
        {
            bool parametersAreValid = true;

            if (radioButtonHourly.Checked)
            {
                UserWizardSchedulerHourlyOptions hourlyOptions = GetPage(PropPage.Hourly) as UserWizardSchedulerHourlyOptions;

                parametersAreValid = hourlyOptions.ValidateRepeatValue() && hourlyOptions.ValidateHourEndTimeValue();
            }
            else if (radioButtonDaily.Checked)
            {
                UserWizardSchedulerDailyOptions dailyOptions = GetPage(PropPage.Daily) as UserWizardSchedulerDailyOptions;

                parametersAreValid = dailyOptions.ValidateRepeatValue();
            }
            else if (radioButtonWeekly.Checked)
            {
                UserWizardSchedulerWeeklyOptions weeklyOptions = GetPage(PropPage.Weekly) as UserWizardSchedulerWeeklyOptions;

                parametersAreValid = weeklyOptions.ValidateRepeatValue();
            }

            // && short-circuits, so once the user name fails, the password box is not checked and
            // gets no error mark on this pass.
            parametersAreValid = parametersAreValid && ValidateAccountInformation(textBoxUserName);
            parametersAreValid = parametersAreValid && ValidateAccountInformation(textBoxPassword);

            IComputer iComputer = ScopeNodeManager.GetIComputer(WizardForm.MyComputerScopeNode);

            // The logon test runs only when every earlier check passed and the target computer
            // reports itself as local.
            if (parametersAreValid && iComputer.IsLocalComputer)
            {
                parametersAreValid = parametersAreValid && ValidateUsableAccount(textBoxUserName, textBoxPassword);
            }

            return parametersAreValid;
        }

        /// <summary>
        /// Clears any earlier mark on the user name box first, so a passing check leaves no stale
        /// error. Does nothing when run-as is off.
        /// </summary>
        private bool ValidateUsableAccount(TextBox textBoxUserName, TextBox textBoxPassword)
        {
            bool isValid = true;

            errorProvider1.SetError(textBoxUserName, string.Empty);

            try
            {
                if (checkBoxRunAs.Checked)
                {
                    string domain = null;
                    string userName = null;
                    string password = textBoxUserName.Text;
                    string encryptedPasword = textBoxPassword.Text;

                    // "corp\svc" gives domain "corp" and user "svc", while "svc" alone gives a
                    // null domain. For "a\b\c", only "a" and "b" are used.
                    var split = password.Split('\\');

                    if (split.Length > 1)
                    {
                        userName = split[1];
                        domain = split[0];
                    }
                    else
                    {
                        userName = password;
                    }

                    Authentication auth = new Authentication();
                    // A false result marks the user name box with the bad-credentials text and
                    // fails the check.
                    bool canLogin = auth.CanLogOn(userName, domain, encryptedPasword);

                    if(!canLogin)
                    {
                        errorProvider1.SetError(textBoxUserName, FmString.BadCredentials);
                        isValid = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }

            return isValid;
        }

        /// <summary>
        /// Clears the box's error and then marks it with the fill-in text only when run-as is
        /// checked and the text is empty. With run-as off it always returns true.
        /// </summary>
        private bool ValidateAccountInformation(TextBox textBox)
        {
            bool isValid = true;

            errorProvider1.SetError(textBox, string.Empty);

            if (checkBoxRunAs.Checked && string.IsNullOrEmpty(textBox.Text))
            {
                errorProvider1.SetError(textBox, FmString.FillInThisField);
                isValid = false;
            }

            return isValid;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Unboxes the Tag set in InitializePage, so a button without a PropPage Tag would throw
        /// InvalidCastException.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            _currentItem = (PropPage)((RadioButton)sender).Tag;
            ShowPage(_currentItem);
        }

        /// <summary>
        /// Starts the timer on Load. The Tick handler only stops and disables it, so it fires at
        /// most once per start.
        /// </summary>
        private void LocalSchedulerPage2_Load(object sender, EventArgs e)
        {
            this.timer.Enabled = true;
            this.timer.Start();
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            this.timer.Stop();
            this.timer.Enabled = false;
        }

        /// <summary>
        /// Clears both error marks so they do not stay on boxes that HandleControls may be about to
        /// disable.
        /// </summary>
        private void checkBoxRunAs_CheckedChanged(object sender, EventArgs e)
        {
            errorProvider1.SetError(textBoxUserName, string.Empty);
            errorProvider1.SetError(textBoxPassword, string.Empty);
            HandleControls();
        }

        /// <summary>
        /// Re-checks the edited box on every keystroke, so the fill-in mark appears or clears while
        /// the user types.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            ValidateAccountInformation(sender as TextBox);
        }
        
        /// <summary>
        /// Ties both account boxes to the run-as check box. It is called from SetActive and from
        /// the check box handler.
        /// </summary>
        private void HandleControls()
        {
            textBoxUserName.Enabled = checkBoxRunAs.Checked;
            textBoxPassword.Enabled = checkBoxRunAs.Checked;
        }

        #endregion
    } // LocalSchedulerPage2

    #endregion
} // Valmebex.Ux.Wizards
