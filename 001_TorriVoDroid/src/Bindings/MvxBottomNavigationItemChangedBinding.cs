/*
 * Turns each bottom navigation selection into a call of the bound command. The constructor
 * subscribes to ItemSelected and SetValueImpl keeps the command the binding delivers. The handler
 * passes the item's condensed title as the parameter, and Dispose unsubscribes.
 */
using System;
using System.Windows.Input;
using Google.Android.Material.BottomNavigation;
using Google.Android.Material.Navigation;
using MvvmCross.Binding;
using MvvmCross.Platforms.Android.Binding.Target;

namespace TorriVo.Droid.Bindings
{
    /// <summary>
    /// One-way binding from the bottom navigation's item selection to a command, executed with the
    /// tab id that the item carries as its condensed title.
    /// </summary>
    public class MvxBottomNavigationItemChangedBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        public MvxBottomNavigationItemChangedBinding(BottomNavigationView view) : base(view)
        {
            view.ItemSelected += OnItemSelected;
        }

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            // Anything that is not an ICommand, null included, clears the field, and selections
            // then run nothing.
            _command = value as ICommand;
        }

        private void OnItemSelected(object sender, NavigationBarView.ItemSelectedEventArgs e)
        {
            var tabId = e.Item.TitleCondensedFormatted?.ToString();
            if (_command != null && _command.CanExecute(tabId))
            {
                _command.Execute(tabId);
            }
            // Set even when no command ran or CanExecute refused, so the tapped item is still
            // shown as selected.
            e.Handled = true;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && Target is BottomNavigationView view)
            {
                view.ItemSelected -= OnItemSelected;
            }
            base.Dispose(isDisposing);
        }
    }
}
