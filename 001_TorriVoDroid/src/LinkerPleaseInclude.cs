/*
 * Touches members of Android widgets, MvvmCross types, Xamarin.Essentials, Play Services location
 * and the console so the Xamarin linker sees them as used and keeps them in a trimmed build.
 * Members reached only by name, such as those used by MvvmCross bindings, would otherwise be
 * removed because no compiled call refers to them. Each Include overload takes one type and reads,
 * writes, subscribes or calls the members to keep, mostly setting tints to black and adding event
 * handlers that reassign a value. Effects at run time are beside the point; what matters is that
 * the member references exist in the compiled code.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Gms.Location;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.IoC;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;
using View = Android.Views.View;

namespace TorriVo.Droid
{
    /// <summary>
    /// Preserve with AllMembers keeps every method of this class, private ones included, so the
    /// references inside them survive trimming too.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class LinkerPleaseInclude {
        /// <summary>
        /// Keeps Visibility, the Click event, ContentDescription and the background and foreground
        /// tint lists of every View.
        /// </summary>
        public void Include(View view) {
            view.Visibility = Android.Views.ViewStates.Visible;
            // The handler reads and writes ContentDescription, so both its getter and setter are
            // referenced.
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";

            view.BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            view.ForegroundTintList = ColorStateList.ValueOf(Color.Black);
        }

        /// <summary>
        /// The casts name the base type that declares each member, so Click, Text and the tint
        /// properties are referenced through View and TextView.
        /// </summary>
        public void Include(Button button) {
            ((View)button).Click += (s, e) => ((TextView)button).Text = ((TextView)button).Text ?? "";

            ((View)button).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)button).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)button).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
        }

        /// <summary>
        /// Adds TooltipText on View and ImageTintList on ImageView for image buttons.
        /// </summary>
        public void Include(ImageButton button) {
            ((View)button).Click += (s, e) => ((View)button).TooltipText = ((View)button).TooltipText ?? "";

            ((ImageView)button).ImageTintList = ColorStateList.ValueOf(Color.Black);
            ((View)button).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)button).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
        }

        /// <summary>
        /// CheckedChange and ButtonTintList come from CompoundButton and CompoundDrawableTintList
        /// from TextView.
        /// </summary>
        public void Include(CheckBox checkBox) {
            ((CompoundButton) checkBox).CheckedChange += (sender, args) => ((CompoundButton)checkBox).Checked = !((CompoundButton)checkBox).Checked;

            ((View)checkBox).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)checkBox).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((CompoundButton)checkBox).ButtonTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)checkBox).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(Switch swtch) {
            ((CompoundButton)swtch).CheckedChange += (sender, args) => ((CompoundButton)swtch).Checked = !((CompoundButton)swtch).Checked;

            ((View)swtch).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)swtch).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((CompoundButton)swtch).ButtonTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)swtch).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
            // Thumb and track tints are declared on Switch itself, so no cast is needed here.
            swtch.ThumbTintList = ColorStateList.ValueOf(Color.Black);
            swtch.TrackTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(TextView textView) {
            // AfterTextChanged is the event text bindings listen to; the handler references both
            // get and set of Text.
            textView.AfterTextChanged += (sender, args) => textView.Text = textView.Text ?? "";
            // Reading and writing Hint keeps both of its accessors.
            textView.Hint = textView.Hint ?? "";

            ((View)textView).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)textView).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            textView.CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(CheckedTextView checkedText) {
            ((TextView)checkedText).AfterTextChanged += (sender, args) => ((TextView)checkedText).Text = ((TextView)checkedText).Text ?? "";
            ((TextView)checkedText).Hint = ((TextView)checkedText).Hint ?? "";

            ((View)checkedText).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)checkedText).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)checkedText).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
            // CheckMarkTintList is the one member here specific to CheckedTextView.
            checkedText.CheckMarkTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(CompoundButton comboundButton) {
            // Referencing CheckedChange and the Checked getter and setter keeps what a two-way
            // checked binding uses.
            comboundButton.CheckedChange += (sender, args) => comboundButton.Checked = !comboundButton.Checked;

            ((View)comboundButton).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)comboundButton).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)comboundButton).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
            comboundButton.ButtonTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(SeekBar seekBar) {
            // ProgressChanged plus the Progress getter and setter cover a two-way progress
            // binding.
            seekBar.ProgressChanged += (sender, args) => ((ProgressBar)seekBar).Progress = ((ProgressBar)seekBar).Progress + 1;

            ((View)seekBar).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)seekBar).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)seekBar).IndeterminateTintList = ColorStateList.ValueOf(Color.Black);
            ((AbsSeekBar)seekBar).TickMarkTintList = ColorStateList.ValueOf(Color.Black);
            ((AbsSeekBar)seekBar).ThumbTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)seekBar).ProgressTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)seekBar).ProgressBackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)seekBar).SecondaryProgressTintList = ColorStateList.ValueOf(Color.Black);
        }

        /// <summary>
        /// Keeps all four ProgressBar tint lists along with the View tints.
        /// </summary>
        public void Include(ProgressBar progressBar) {
            ((View)progressBar).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)progressBar).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            progressBar.IndeterminateTintList = ColorStateList.ValueOf(Color.Black);
            progressBar.ProgressTintList = ColorStateList.ValueOf(Color.Black);
            progressBar.ProgressBackgroundTintList = ColorStateList.ValueOf(Color.Black);
            progressBar.SecondaryProgressTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(RadioGroup radioGroup) {
            // Keeps the CheckedChange event, its CheckedId argument and the Check method.
            radioGroup.CheckedChange += (sender, args) => radioGroup.Check(args.CheckedId);
        }

        public void Include(RadioButton radioButton) {
            ((CompoundButton)radioButton).CheckedChange += (sender, args) => ((CompoundButton)radioButton).Checked = args.IsChecked;

            ((View)radioButton).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)radioButton).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((TextView)radioButton).CompoundDrawableTintList = ColorStateList.ValueOf(Color.Black);
            ((CompoundButton)radioButton).ButtonTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(RatingBar ratingBar) {
            // Adding zero reads Rating and writes it back, keeping both accessors alongside
            // RatingBarChange.
            ratingBar.RatingBarChange += (sender, args) => ratingBar.Rating = 0+ratingBar.Rating;

            ((View)ratingBar).BackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((View)ratingBar).ForegroundTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)ratingBar).IndeterminateTintList = ColorStateList.ValueOf(Color.Black);
            ((AbsSeekBar)ratingBar).TickMarkTintList = ColorStateList.ValueOf(Color.Black);
            ((AbsSeekBar)ratingBar).ThumbTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)ratingBar).ProgressTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)ratingBar).ProgressBackgroundTintList = ColorStateList.ValueOf(Color.Black);
            ((ProgressBar)ratingBar).SecondaryProgressTintList = ColorStateList.ValueOf(Color.Black);
        }

        public void Include(Activity act) {
            // Keeps both accessors of the activity Title.
            act.Title = act.Title ?? "";
        }

        /// <summary>
        /// Formats every NotifyCollectionChangedEventArgs property into a discarded string so each
        /// getter is referenced.
        /// </summary>
        public void Include(INotifyCollectionChanged changed) => changed.CollectionChanged += (s, e) =>
		{
			var res = $"{e.Action}{e.NewItems}{e.NewStartingIndex}{e.OldItems}{e.OldStartingIndex}";
		};

        /// <summary>
        /// References CanExecuteChanged, CanExecute and Execute, the members command bindings use.
        /// </summary>
        public void Include(ICommand command) => command.CanExecuteChanged += (s, e) =>
            {
                if (command.CanExecute(null))
                    command.Execute(null);
            };

			/// <summary>
			/// Only the constructor call matters; assigning to the parameter has no effect outside
			/// the method.
			/// </summary>
			public void Include(MvxPropertyInjector injector) => injector = new MvxPropertyInjector();

			/// <summary>
			/// Reading PropertyName keeps the getter of PropertyChangedEventArgs.
			/// </summary>
			public void Include(INotifyPropertyChanged changed) => changed.PropertyChanged += (sender, e) =>
			{
				var res = e.PropertyName;
			};

			/// <summary>
			/// References Dispose and the parameterless constructor of the task-based binding
			/// context.
			/// </summary>
			public void Include(MvxTaskBasedBindingContext context)
			{
				context.Dispose();
				new MvxTaskBasedBindingContext().Dispose();
			}

			/// <summary>
			/// Keeps the Xamarin.Essentials Platform getters; the parameters are overwritten
			/// locally only.
			/// </summary>
			public void Include(Context context, Activity activity)
			{
				context = Platform.AppContext;
				activity = Platform.CurrentActivity;
			}

			/// <summary>
			/// The null cast picks the constructor overload that takes an Activity.
			/// </summary>
			private void Include(GeofencingClient geofencingClient) =>
				geofencingClient = new GeofencingClient((Activity)null);
			
			/// <summary>
			/// Keeps Write, WriteLine and both accessors of ForegroundColor, plus the named
			/// ConsoleColor values.
			/// </summary>
			public void Include(ConsoleColor color)
			{
				Console.Write("");
				Console.WriteLine("");
				color = Console.ForegroundColor;
				Console.ForegroundColor = ConsoleColor.Red;
				Console.ForegroundColor = ConsoleColor.Yellow;
				Console.ForegroundColor = ConsoleColor.Magenta;
				Console.ForegroundColor = ConsoleColor.White;
				Console.ForegroundColor = ConsoleColor.Gray;
				Console.ForegroundColor = ConsoleColor.DarkGray;
			}
    }
}
