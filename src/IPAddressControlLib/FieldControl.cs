namespace IPAddressControlLib
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// One numeric field (0-255) of the IP address control. It hands focus to its neighbours
    /// through CedeFocusEvent and reports its text through TextChangedEvent.
    /// </summary>
    internal class FieldControl : TextBox
    {
        public const int MaxValue = 255;

        private readonly int _fieldIndex;

        public event EventHandler<CedeFocusEventArgs> CedeFocusEvent;
        public event EventHandler<TextChangedEventArgs> TextChangedEvent;

        public FieldControl(int fieldIndex)
        {
            _fieldIndex = fieldIndex;
            BorderStyle = BorderStyle.None;
            MaxLength = 3;
            TextAlign = HorizontalAlignment.Center;
        }

        /// <summary>
        /// Places the caret as the neighbour that ceded focus asked.
        /// </summary>
        public void TakeFocus(Action action, Selection selection)
        {
            Focus();
            switch (action)
            {
                case Action.Trim:
                    if (TextLength > 0)
                    {
                        Text = Text.Substring(0, TextLength - 1);
                    }
                    SelectionStart = TextLength;
                    break;
                case Action.Home:
                    SelectionStart = 0;
                    break;
                case Action.End:
                    SelectionStart = TextLength;
                    break;
            }
            SelectionLength = 0;
            if (selection == Selection.All)
            {
                SelectAll();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Moving past the start of the field goes back to the previous one, past its end on to
            // the next.
            bool atStart = SelectionStart == 0 && SelectionLength == 0;
            bool atEnd = SelectionStart == TextLength && SelectionLength == 0;
            if (e.KeyCode == Keys.Left && atStart)
            {
                RaiseCedeFocus(Direction.Reverse, Action.End, Selection.None);
            }
            else if (e.KeyCode == Keys.Back && atStart)
            {
                RaiseCedeFocus(Direction.Reverse, Action.Trim, Selection.None);
            }
            else if (e.KeyCode == Keys.Right && atEnd)
            {
                RaiseCedeFocus(Direction.Forward, Action.Home, Selection.None);
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
            {
                if (TextLength > 0 && SelectionLength == 0)
                {
                    RaiseCedeFocus(Direction.Forward, Action.None, Selection.All);
                }
                e.Handled = true;
            }
            else if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
            {
                e.Handled = true;
            }
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            int value;
            if (int.TryParse(Text, out value) && value > MaxValue)
            {
                // Setting Text raises this handler again with the clamped value.
                Text = MaxValue.ToString();
                return;
            }
            base.OnTextChanged(e);
            TextChangedEventArgs args = new TextChangedEventArgs();
            args.FieldIndex = _fieldIndex;
            args.Text = Text;
            if (TextChangedEvent != null)
            {
                TextChangedEvent(this, args);
            }
            // A full field moves on to the next one while the user is typing in it.
            if (Focused && TextLength == MaxLength && SelectionStart == TextLength)
            {
                RaiseCedeFocus(Direction.Forward, Action.None, Selection.All);
            }
        }

        private void RaiseCedeFocus(Direction direction, Action action, Selection selection)
        {
            CedeFocusEventArgs args = new CedeFocusEventArgs();
            args.FieldIndex = _fieldIndex;
            args.Direction = direction;
            args.Action = action;
            args.Selection = selection;
            if (CedeFocusEvent != null)
            {
                CedeFocusEvent(this, args);
            }
        }
    }
}
