/*
 * A date and time row whose value lives outside this class: reads go through the getter delegate
 * and assignments through the setter delegate.
 */
using System;
using System.Drawing;
using Color = System.Drawing.Color;
using System.Drawing;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using MvvmCross.Navigation;

namespace TorriVo.Core.ViewModels
{
    // MARK: TimeInputCell

    public class TimeInputCellViewModel : MvxViewModel
    {
        private readonly Func<DateTime> _getter;
        private readonly Func<DateTime, DateTime> _setter;

        public Theme Theme { get; }
        public string Label { get; }
        
        public DateTime Value
        {
            get { return _getter(); }
			set
			{
				// The DateTime the setter returns is discarded. The change raised next makes the
				// view read _getter again, so it shows the stored value rather than the one
				// assigned.
				_setter(value);
				RaisePropertyChanged(() => Value);
			}
        }
        
        public TimeInputCellViewModel(Theme theme, string label, Func<DateTime> getter, Func<DateTime, DateTime> setter)
        {
            Theme = theme;
            Label = label;
            _getter = getter;
            _setter = setter;
        }
    }
}
