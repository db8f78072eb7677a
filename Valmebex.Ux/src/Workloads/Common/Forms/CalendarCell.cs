/*
 * A grid cell that stores its value as a string but is edited with CalendarEditingControl. The
 * string is parsed into a DateTime when editing starts. Null or unparseable text falls back to the
 * current time.
 */
namespace Valmebex.Ux.Workloads.Common.Forms
{
#region using

using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Valmebex.Diagnostics.Tracing;

#endregion using

#region class CalendarCell

public class CalendarCell : DataGridViewTextBoxCell
   {
      #region ctor

      /// <summary>
      /// The display format is the UI's short date pattern followed by a 24-hour time with seconds.
      /// </summary>
      public CalendarCell()
      {
         // Use the short date format.
         Style.Format = string.Format("{0} HH:mm:ss", Valmebex.Common.I18N.GetShortDatePattern());
      }

      #endregion constructor

      #region method

      /// <summary>
      /// DateTime.Parse uses the current culture. Text it cannot parse lands in the catch block,
      /// which sets the editor to the current time instead of failing.
      /// </summary>
      public override void InitializeEditingControl(int rowIndex, object initialFormattedValue,
                                                    DataGridViewCellStyle dataGridViewCellStyle)
      {
         base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

         CalendarEditingControl ctl = DataGridView.EditingControl as CalendarEditingControl;
         try
         {
            if (Value == null)
            {
               ctl.Value = (DateTime)DefaultNewRowValue;
            }
            else
            {
               ctl.Value = DateTime.Parse((string)Value);
            }
         }
         catch (Exception)
         {
            ctl.Value = (DateTime)DefaultNewRowValue;
         }
      }

      #endregion method

      #region properties

      public override Type EditType
      {
         get
         {
            return typeof (CalendarEditingControl);
         }
      }

      /// <summary>
      /// Declared as String, so cell values are text and need parsing before the calendar editor
      /// can show them.
      /// </summary>
      public override Type ValueType
      {
         get
         {
            return typeof (String);
         }
      }

      /// <summary>
      /// Evaluated on every read, so each new row or fallback gets the time of that call.
      /// </summary>
      public override object DefaultNewRowValue
      {
         get
         {
            return DateTime.Now;
         }
      }

      #endregion properties
   }
#endregion class CalendarCell
}
