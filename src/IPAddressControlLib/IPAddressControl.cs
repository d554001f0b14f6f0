/*
 * Builds an IPv4 address box from four FieldControl text boxes with three dot labels between them,
 * placed by hand in OnLayout. The control subscribes to each field's focus-handoff and text
 * events. A request to cede focus is routed to the neighbouring field by index, and a text change
 * in any field is raised again as this control's TextChanged. Text joins the four field texts with
 * dots and splits a dotted string back into them. With AutoHeight on, SetBoundsCore forces the
 * height from the first field's preferred height.
 */
namespace IPAddressControlLib
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// An IPv4 address box: four numeric fields (0-255) with dots between them. Text gives and
    /// takes the address as "a.b.c.d".
    /// </summary>
    public class IPAddressControl : UserControl
    {
        private const int FieldCount = 4;

        /// <summary>
        /// Slot i holds the field built with index i, so the FieldIndex carried by its events is
        /// also its position here, which Field_CedeFocus relies on.
        /// </summary>
        private readonly FieldControl[] _fields = new FieldControl[FieldCount];
        private readonly Label[] _dots = new Label[FieldCount - 1];
        /// <summary>
        /// Backs AllowInternalTab; fields start with TabStop false, so by default Tab leaves the
        /// whole control in one step.
        /// </summary>
        private bool _allowInternalTab;
        private bool _autoHeight;
        private bool _readOnly;

        public IPAddressControl()
        {
            // Layout is held off while the children are added; ResumeLayout(false) then resumes it
            // without forcing a pass at once.
            SuspendLayout();
            for (int i = 0; i < FieldCount; i++)
            {
                _fields[i] = new FieldControl(i);
                _fields[i].TabStop = false;
                _fields[i].CedeFocusEvent += Field_CedeFocus;
                _fields[i].TextChangedEvent += Field_TextChanged;
                if (i < FieldCount - 1)
                {
                    _dots[i] = new Label();
                    _dots[i].AutoSize = true;
                    _dots[i].Text = ".";
                }
            }
            Controls.AddRange(_fields);
            Controls.AddRange(_dots);
            ResumeLayout(false);
        }

        #region Properties
        /// <summary>
        /// When true, Tab moves between the fields before it leaves the control.
        /// </summary>
        public bool AllowInternalTab
        {
            get { return _allowInternalTab; }
            set
            {
                _allowInternalTab = value;
                foreach (FieldControl field in _fields)
                {
                    field.TabStop = value;
                }
            }
        }

        /// <summary>
        /// When true, the height follows the font.
        /// </summary>
        public bool AutoHeight
        {
            get { return _autoHeight; }
            set
            {
                _autoHeight = value;
                // Reapplies the bounds at once, so turning AutoHeight on resizes now, while
                // turning it off keeps the current height.
                AdjustHeight();
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                foreach (FieldControl field in _fields)
                {
                    field.ReadOnly = value;
                }
            }
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get
            {
                // Empty fields still take a slot, so fields "192", "168", "", "1" give
                // "192.168..1"; no check is made that the result is a valid address.
                string[] parts = new string[FieldCount];
                for (int i = 0; i < FieldCount; i++)
                {
                    parts[i] = _fields[i].Text;
                }
                return String.Join(".", parts);
            }
            set
            {
                // Null counts as empty, parts past the fourth are dropped and missing parts clear
                // their field, so "10.0.1" gives "10", "0", "1", "". Each assignment runs
                // FieldControl's clamping, so "300" becomes "255", and each changed field raises
                // this control's TextChanged.
                string[] parts = (value ?? "").Split('.');
                for (int i = 0; i < FieldCount; i++)
                {
                    _fields[i].Text = (i < parts.Length) ? parts[i].Trim() : "";
                }
            }
        }
        #endregion

        #region Event handlers
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            AdjustHeight();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus that lands on the UserControl itself goes to the first field with its whole
            // text selected.
            _fields[0].TakeFocus(Action.None, Selection.All);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int dotsWidth = 0;
            foreach (Label dot in _dots)
            {
                dotsWidth += dot.Width;
            }
            // The fields share what the dots leave: width 160 with three 8-pixel dots gives (160 -
            // 24) / 4 = 34 each; Math.Max stops a negative width when the control is narrower than
            // the dots.
            int fieldWidth = Math.Max(0, (ClientSize.Width - dotsWidth) / FieldCount);
            int x = 0;
            for (int i = 0; i < FieldCount; i++)
            {
                _fields[i].SetBounds(x, (ClientSize.Height - _fields[i].Height) / 2, fieldWidth, _fields[i].Height);
                x += fieldWidth;
                if (i < FieldCount - 1)
                {
                    _dots[i].Location = new System.Drawing.Point(x, (ClientSize.Height - _dots[i].Height) / 2);
                    x += _dots[i].Width;
                }
            }
        }

        private void Field_CedeFocus(object sender, CedeFocusEventArgs e)
        {
            int index = (e.Direction == Direction.Forward) ? e.FieldIndex + 1 : e.FieldIndex - 1;
            // Out-of-range targets are dropped, so Left at the start of field 0 or Right at the
            // end of field 3 stays put.
            if (index >= 0 && index < FieldCount)
            {
                _fields[index].TakeFocus(e.Action, e.Selection);
            }
        }

        private void Field_TextChanged(object sender, TextChangedEventArgs e)
        {
            OnTextChanged(EventArgs.Empty);
        }
        #endregion

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (_autoHeight)
            {
                // Adds the border and nonclient size to the field's preferred height, e.g. 20 + 4
                // = 24, and overrides any height the caller asked for.
                height = _fields[0].PreferredHeight + (Height - ClientSize.Height);
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private void AdjustHeight()
        {
            // Passes the current bounds back in, so the height changes only when AutoHeight
            // replaces it.
            SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Height);
        }
    }
}
