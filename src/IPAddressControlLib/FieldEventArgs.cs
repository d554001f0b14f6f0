/*
 * Event argument classes for an IP address control. One carries which field is giving up focus and
 * with what action, direction and selection; the other carries which field's text changed and the
 * new text.
 */
namespace IPAddressControlLib
{
    using System;

    /// <summary>
    /// Each property stores and returns its backing field with no checks, so an unset FieldIndex
    /// reads as 0.
    /// </summary>
    internal class CedeFocusEventArgs : EventArgs
    {
        private int _fieldIndex;
        private Action _action;
        private Direction _direction;
        private Selection _selection;

        public int FieldIndex
        {
            get
            {
                return this._fieldIndex;
            }
            set
            {
                this._fieldIndex = value;
            }
        }

        public Action Action
        {
            get {
                return this._action;
            }
            set {
                this._action = value;
            }
        }

        public Direction Direction
        {
            get
            {
                return this._direction;
            }
            set
            {
                this._direction = value;
            }
        }

        public Selection Selection
        {
            get
            {
                return this._selection;
            }
            set
            {
                this._selection = value;
            }
        }
    }

    /// <summary>
    /// FieldIndex names the changed field, and Text holds whatever string the sender assigned,
    /// including null.
    /// </summary>
    internal class TextChangedEventArgs : EventArgs
    {
        private int _fieldIndex;
        private string _text;

        public int FieldIndex
        {
            get {
                return this._fieldIndex;
            }
            set {
                this._fieldIndex = value;
            }
        }

        public string Text
        {
            get {
                return this._text;
            }
            set {
                this._text = value;
            }
        }
    }
}
