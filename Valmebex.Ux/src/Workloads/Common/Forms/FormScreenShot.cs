using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Messages;

namespace Valmebex.Ux.Workloads.Common.Forms
{
    /// <summary>
    /// Small modeless window shown while diagnostics are gathered: each click takes a picture of
    /// the console's windows into the problem determination folder, where the diagnostic files
    /// are collected.
    /// </summary>
    public class FormScreenShot : Form
    {
        private readonly Button buttonScreenShot = new Button { Dock = DockStyle.Fill, Name = "buttonScreenShot" };

        /// <summary>
        /// True while a screenshot window is on screen (only one is shown at a time).
        /// </summary>
        public static bool IsDisplayed { get; private set; }

        public FormScreenShot()
        {
            Text = FmString.ScreenShot;
            buttonScreenShot.Text = FmString.ScreenShot;
            buttonScreenShot.Click += buttonScreenShot_Click;
            Controls.Add(buttonScreenShot);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(200, 40);
            ShowInTaskbar = false;
            TopMost = true;
        }

        protected override void OnShown(EventArgs e)
        {
            IsDisplayed = true;
            base.OnShown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            IsDisplayed = false;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// The visible windows of this process other than this one, with their screen bounds,
        /// the frontmost first.
        /// </summary>
        public List<Tuple<IntPtr, Rectangle>> GetHwndListForCurrentProcess()
        {
            var hwnds = new List<Tuple<IntPtr, Rectangle>>();
            foreach (Form form in Application.OpenForms)
            {
                if (form != this && form.Visible && !(form is FormScreenShot))
                    hwnds.Insert(0, Tuple.Create(form.Handle, form.Bounds));
            }
            return hwnds;
        }

        private void buttonScreenShot_Click(object sender, EventArgs e)
        {
            Tm.TraceEnter(Tm.TraceFm);
            try
            {
                Directory.CreateDirectory(Folders.FmSnapinProblemDeterminationFolder);
                int index = 0;
                foreach (var hwnd in GetHwndListForCurrentProcess())
                {
                    using (var bitmap = new Bitmap(hwnd.Item2.Width, hwnd.Item2.Height))
                    {
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.CopyFromScreen(hwnd.Item2.Location, Point.Empty, hwnd.Item2.Size);
                        }
                        string fileName = string.Format("ScreenShot_{0:yyyyMMdd_HHmmss}_{1}.png", DateTime.Now, index++);
                        bitmap.Save(Files.PathCombine(Folders.FmSnapinProblemDeterminationFolder, fileName), ImageFormat.Png);
                        Tm.TraceInformation(Tm.TraceFm, "screenshot saved to {0}", fileName);
                    }
                }
            }
            catch (Exception ex)
            {
                Tm.TraceException(Tm.TraceFm, ex);
            }
            Tm.TraceReturn(Tm.TraceFm);
        }
    }
}
