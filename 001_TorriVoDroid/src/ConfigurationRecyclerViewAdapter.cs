/*
 * Builds and binds the rows of a sectioned settings list. Each row becomes one of a fixed set of
 * view kinds, chosen from its place in the section or from the class of its cell view model.
 * GetItemViewType picks the kind from the position. OnCreateViewHolder turns that kind into an
 * inflated layout and a matching themed view holder. OnBindViewHolder walks the same position
 * again to fill the holder, then calls the OnDidBindViewHolder hook. Subclasses supply the section
 * data through the base adapter's abstract members.
 */
using Android.Views;
using TorriVo.Core.ViewModels;
using System;

namespace TorriVo.Droid {
	public abstract class ConfigurationRecyclerViewAdapter : SectionedRecyclerViewAdapter {
		public ConfigurationRecyclerViewAdapter(ITableViewModel viewModel) : base (viewModel) {
		}

        /// <summary>
        /// The numeric values of these members are the viewType integers that RecyclerView passes
        /// between GetItemViewType and OnCreateViewHolder, so their order must stay stable. Error
        /// is 0.
        /// </summary>
        public enum ItemType { Error, EmptyPlaceholder, Header, Footer, Switch, RadioButton, Input, TimeInput, Action, Pro }

        /// <summary>
        /// Creates one holder per requested kind. Every holder gets the theme taken from the
        /// adapter's view model, so that view model must implement IThemedViewModel. Otherwise the
        /// `as` cast yields null and reading Theme throws.
        /// </summary>
        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) {
			switch ((ItemType)viewType) {
			// A footer with no text uses the empty layout. It reuses HeaderViewHolder only to get
			// background theming. OnBindViewHolder has no case for it, so nothing is bound.
			case ItemType.EmptyPlaceholder: {
                    var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.EmptyLayoutTableItem, parent, false);
                    return new HeaderViewHolder(view, (ViewModel as IThemedViewModel).Theme);
                }
			case ItemType.Header: {
					var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.HeaderLayoutTableItem, parent, false);
					return new HeaderViewHolder(view, (ViewModel as IThemedViewModel).Theme);
				}
			case ItemType.Footer: {
					var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.FooterLayoutTableItem, parent, false);
					return new FooterViewHolder(view, (ViewModel as IThemedViewModel).Theme);
				}
            case ItemType.Switch: {
                var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.SwitchLayoutTableItem, parent, false);
                return new SwitchViewHolder(view, (ViewModel as IThemedViewModel).Theme);
            }
            case ItemType.RadioButton: {
                var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.RadioButtonLayoutTableItem, parent, false);
                return new RadioButtonViewHolder(view, (ViewModel as IThemedViewModel).Theme);
            }
            case ItemType.Input: {
                var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.InputLayoutTableItem, parent, false);
                return new InputViewHolder(view, (ViewModel as IThemedViewModel).Theme);
            }
            case ItemType.TimeInput: {
                var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.TimeInputLayoutTableItem, parent, false);
                return new TimeInputViewHolder(view, (ViewModel as IThemedViewModel).Theme);
            }
            case ItemType.Action: {
                    var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.ActionLayoutTableItem, parent, false);
                    return new ActionViewHolder(view, (ViewModel as IThemedViewModel).Theme);
                }
            case ItemType.Pro: {
                    var view = LayoutInflater.From(parent.Context).Inflate(TorriVo.Droid.Resource.Layout.ProLayoutTableItem, parent, false);
                    return new ProViewHolder(view, (ViewModel as IThemedViewModel).Theme);
                }
            }
			return null;
		}

		/// <summary>
		/// The position is resolved to a section and row, then to a kind and an item. For header
		/// and footer rows the item is null, because subclasses return null for negative item
		/// indexes. Each case casts the holder to the class that OnCreateViewHolder made for the
		/// same kind.
		/// </summary>
		public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) {
			var indexPath = this.GetIndexPathWithPosition(position);
			var type = (ItemType)this.GetItemViewType(position);
			var item = GetItem(indexPath);

			switch (type) {
			case ItemType.Header: {
				var headerViewHolder = holder as HeaderViewHolder;
					// Title is null when the inflated layout has no view with the label id; the
					// row then shows no text.
					if (headerViewHolder.Title != null) {
                        headerViewHolder.Title.Text = HeaderForSection(indexPath.SectionIndex);
                    }
				break;
				}
			case ItemType.Footer: {
					var footerViewHolder = holder as FooterViewHolder;
					if (footerViewHolder.Title != null) {
						footerViewHolder.Title.Text = FooterForSection(indexPath.SectionIndex);
					}
					break;
				}
			case ItemType.Switch: {
					var switchViewHolder = holder as SwitchViewHolder;
					switchViewHolder.SetViewModel(item as SwitchCellViewModel);
					break;
				}
			case ItemType.RadioButton: {
					var radioButtonViewHolder = holder as RadioButtonViewHolder;
					radioButtonViewHolder.SetViewModel(item as SingleSelectionCellViewModel);
					break;
				}
            case ItemType.Input: {
                    var inputViewHolder = holder as InputViewHolder;
                    inputViewHolder.SetViewModel(item as InputCellViewModel);
                    break;
                }
            case ItemType.TimeInput: {
                    var inputViewHolder = holder as TimeInputViewHolder;
                    var viewModel = item as TimeInputCellViewModel;
                    inputViewHolder.SetViewModel(viewModel);
                    break;
                }
            case ItemType.Action: {
                    var actionViewHolder = holder as ActionViewHolder;
                    actionViewHolder.SetViewModel(item as ActionCellViewModel);
                    break;
                }
            case ItemType.Pro: {
                    var proViewHolder = holder as ProViewHolder;
                    var proViewModel = item as ProCellViewModel;
                    proViewHolder.SetViewModel(item as ProCellViewModel);
                    // ClickAction is reassigned on every bind, so a tap always sends the view
                    // model most recently bound to this holder to OnCellSelectionCommand.
                    proViewHolder.ClickAction = () => {
                        ViewModel.OnCellSelectionCommand.Execute(proViewModel);
                    };
                    break;
                }
            }
            // Runs for every kind after the switch, including header and footer rows, where item
            // is null.
            OnDidBindViewHolder(holder, item, type);
		}

		/// <summary>
		/// Extension point for subclasses. Here it does nothing.
		/// </summary>
		protected virtual void OnDidBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, object item, ItemType itemType) { 
		}

		/// <summary>
		/// Header and footer are decided by the sentinel item indexes. Content rows are decided by
		/// testing the item's class.
		/// </summary>
		public override int GetItemViewType(int position) {
			var indexPath = this.GetIndexPathWithPosition(position);
			if (indexPath.ItemIndex == IndexPath.kHeaderIndex) {
				return (int)ItemType.Header;
			} else if (indexPath.ItemIndex == IndexPath.kFooterIndex) {
				// A section whose footer text is null gets the empty placeholder row instead of a
				// footer label.
				return FooterForSection(indexPath.SectionIndex) == null ? (int)ItemType.EmptyPlaceholder : (int)ItemType.Footer;
			} else {
                // The type tests run in order and the first match wins. If a view model passed
                // more than one test, only the earlier kind would ever be used.
                var item = GetItem(indexPath);
                if (item is SwitchCellViewModel) {
                    return (int)ItemType.Switch;
				}
                else if (item is SingleSelectionCellViewModel) {
                    return (int)ItemType.RadioButton;
				}
                else if (item is InputCellViewModel) {
                    return (int)ItemType.Input;
				}
                else if (item is TimeInputCellViewModel) {
                    return (int)ItemType.TimeInput;
				}
                else if (item is ProCellViewModel) {
                    return (int)ItemType.Pro;
                }
                else if (item is ActionCellViewModel) {
                    return (int)ItemType.Action;
                }
            }
            // Reached when the item matches none of the tests, including a null item.
            return (int)ItemType.Error;
		}
	}
}
