// Stand-in for Mono.Android (Android host): checkable buttons and radio groups; a tap toggles them and
// CheckedChange is raised when the state changes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class CompoundButton : Button
    {
        private bool _checked;
        private bool _broadcasting;

        protected CompoundButton(Context context) : this(context, null)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _checked = AndroidAttr(attrs, "checked") == "true";
        }

        protected CompoundButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                if (_broadcasting)
                    return;
                _broadcasting = true;
                try
                {
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
                finally
                {
                    _broadcasting = false;
                }
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public virtual void Toggle() => Checked = !Checked;

        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            TextOn = AndroidAttr(attrs, "textOn");
            TextOff = AndroidAttr(attrs, "textOff");
        }

        public string TextOn { get; set; }

        public string TextOff { get; set; }
    }

    /// <summary>A radio button only turns on when tapped; its group turns the others off.</summary>
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }

    public class RadioGroup : LinearLayout
    {
        private int _checkedId = NoId;
        private bool _protect;

        public RadioGroup(Context context) : this(context, null)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (AndroidAttr(attrs, "orientation") == null)
                Orientation = Orientation.Vertical;
            var initial = attrs?.GetAttributeValue(Android.Content.Res.ResourceTable.AndroidNs, "checkedButton");
            if (initial != null)
                _checkedId = Android.Content.Res.ResourceTable.IdOfReference(initial);
        }

        public int CheckedRadioButtonId => _checkedId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public void Check(int id)
        {
            if (id != NoId && id == _checkedId)
                return;
            if (_checkedId != NoId)
                SetButton(_checkedId, false);
            if (id != NoId)
                SetButton(id, true);
            SetCheckedId(id);
        }

        public void ClearCheck() => Check(NoId);

        public override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton button)
            {
                if (button.Checked)
                {
                    if (_checkedId != NoId)
                        SetButton(_checkedId, false);
                    // Android also raises the group's CheckedChange when a checked button is
                    // added. This stub only stores the id and raises nothing.
                    _checkedId = button.Id;
                }
                else if (button.Id == _checkedId && button.Id != NoId)
                {
                    SetButton(button.Id, true);
                }

                // Android gives a radio button with no id a generated one when it joins the group.
                // This stub does not, so tapping such a button sets the checked id to NoId.
                button.CheckedChange += (sender, e) =>
                {
                    if (_protect || !e.IsChecked)
                        return;
                    if (_checkedId != NoId && _checkedId != button.Id)
                        SetButton(_checkedId, false);
                    SetCheckedId(button.Id);
                };
            }
        }

        private void SetButton(int id, bool value)
        {
            if (FindViewById(id) is RadioButton button)
            {
                _protect = true;
                try
                {
                    button.Checked = value;
                }
                finally
                {
                    _protect = false;
                }
            }
        }

        private void SetCheckedId(int id)
        {
            _checkedId = id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }
}
