/*
 * Builds an accordion list in which each added pair puts a header cell and its content into a
 * vertical stack inside a scrolling grid row, with the content wrapped in a ScrollView of height
 * 0. A tap is reported through OnCellTouchUpInside with the entry's index. It collapses every open
 * entry with an animation and expands the tapped one unless it was already open, then toggles the
 * cell's named expand and collapse images. The static SizeAction lets outside code set the height
 * of each registered control's current wrapper ScrollView, and Dispose unregisters the control.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Eldavel.Mobile.Shared.Forms.Components.AccordinView
{
	/// <summary>
	/// Per-entry state: Cell is the tappable header, View the collapsible content, OriginalSize the
	/// content's requested size at Add time, and Index its position in the entry list.
	/// </summary>
	public class CaseListModel
	{
		public bool IsOpen { get; set; }
		public View View { get; set; }
		public View Cell { get; set; }
		public Size OriginalSize { get; set; }
		public int Index { get; set; }
	}

	public class CaseListControl : Grid, IDisposable
	{
		#region Fields
		private Color DefaultButtonBackgroundColor { get; set; }
		private Color DefaultButtonTextColor { get; set; }
		/// <summary>
		/// Used as the length of both the expand and collapse animations.
		/// </summary>
		private uint AnimationDuration { get; set; }
		#endregion
		#region Properties
		public int CurrentIndex { get; set; }
		public int Count { get { return m_entries.Count; } }
		CaseListModel CaseEntry { get; set; }
		public bool IsOpen { get; set; }
		public static Action<double> SizeAction { get; set; }
		public readonly List<CaseListModel> m_entries = new List<CaseListModel>();
		#endregion
		#region Constructor
		public CaseListControl(View header = null)
		{
			AnimationDuration = 0;

			BackgroundColor = DefaultButtonBackgroundColor;
			DefaultButtonTextColor = Color.Black;

			Padding = new Thickness(0, 0, 0, 0);

			// Row 0 holds the optional header and row 1 the scrolling list; both rows size to
			// their content, and the single column takes the full width.
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			RowSpacing = 0;
			ColumnSpacing = 0;

			CreateStacklayout();
			var headerShadow = new Xamarin.Forms.Image { Source = "HeaderShadow.png", InputTransparent = true, VerticalOptions = LayoutOptions.Start, HorizontalOptions = LayoutOptions.FillAndExpand, Aspect = Aspect.Fill };
			var scroll = new ScrollView { BackgroundColor = DefaultButtonBackgroundColor, Content = m_cellStackLayout, Orientation = ScrollOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
			Children.Add(scroll, 0, 1);
			if (header != null)
			{
				Children.Add(header, 0, 0);
				// The shadow image shares row 1 with the list and is input-transparent, so it
				// draws over the top of the list without blocking taps.
				Children.Add(headerShadow, 0, 1);
			}
		}

		/// <summary>
		/// Sets the height request of the wrapper ScrollView most recently created by Add, or of a
		/// detached one if no entry has been added yet.
		/// </summary>
		public void ScrollSize(double height)
		{
			if (_scroll == null)
			{
				_scroll = new ScrollView();
			}
			_scroll.HeightRequest = height;
		}
		#endregion
		#region Create
		ScrollView _scroll;
		StackLayout m_cellStackLayout;
		void CreateStacklayout()
		{
			m_cellStackLayout = new StackLayout { BackgroundColor = DefaultButtonBackgroundColor, Orientation = StackOrientation.Vertical, Spacing = 0 };
		}
		#endregion
		#region Methods
		#region Private
		void OpenCase(CaseListModel entry)
		{
			var listHeight = 0.0;
			// Opening goes ahead only while the entry's cell is still in the stack layout, so
			// entries whose cells were removed by Clear are ignored.
			var element = m_cellStackLayout.Children.FirstOrDefault(x => x == entry.Cell);
			if (element == null)
				return;
			var position = 0.0;
			entry.View.Animate("expand", x =>
			{
				// The height is fixed on the first frame where the product is non-zero: with
				// OriginalSize.Height 200 and a first value of 0.5, every later frame requests
				// 100. A NaN product becomes -1, the Forms value for no explicit height request.
				if (listHeight == 0)
				{
					listHeight = entry.OriginalSize.Height * x;
					if (listHeight.ToString() == "NaN")
					{
						listHeight = -1.0;
					}
				}

				entry.View.IsVisible = true;
				entry.View.HeightRequest = listHeight;
				position = element.Y * x;
			}, 16, AnimationDuration, Easing.SpringOut, (d, b) =>
			{
				entry.View.IsVisible = true;
			});
		}

		void CloseCase(CaseListModel entry)
		{
			try
			{
				// This resets the wrapper of the most recently added entry, which is not
				// necessarily the wrapper of the entry being closed.
				_scroll.HeightRequest = 0;
				entry.View.Animate("colapse", x =>
				{
					var listHeight = entry.OriginalSize.Height * x;
					if (listHeight.ToString() == "NaN")
					{
						listHeight = -1.0;
					}
					// Shrinks from the original height to 0: with OriginalSize.Height 200 and x at
					// 0.25 the request is 150. The finish callback then hides the view.
					entry.View.HeightRequest = entry.OriginalSize.Height - listHeight;
				}, 16, AnimationDuration, Easing.SpringIn, (d, b) =>
				{
					entry.View.IsVisible = false;
				});
			}
			catch
			{

			}
		}
		#endregion

		#region Public
		public void Add(View premisesCell, View unifiedCell)
		{
			// SizeAction is static: each control registers ScrollSize once, however many entries it
			// adds, and Dispose removes it again.
			SizeAction -= new Action<double>(ScrollSize);
			SizeAction += new Action<double>(ScrollSize);
			if (premisesCell == null) throw new ArgumentNullException("premisesCell");
			if (unifiedCell == null) throw new ArgumentNullException("unifiedCell");
			// OriginalSize is read from the content's width and height requests at this moment, so
			// requests set later do not change the height used when the entry opens.
			var entry = new CaseListModel
			{
				Cell = premisesCell,
				View = unifiedCell,
				OriginalSize = new Size(unifiedCell.WidthRequest, unifiedCell.HeightRequest),
			};
			CaseEntry = entry;
			m_entries.Add(CaseEntry);

			m_cellStackLayout.Children.Add(CaseEntry.Cell);
			// Each content view gets its own ScrollView starting at height 0, and _scroll now
			// points to this newest wrapper.
			_scroll = new ScrollView { Content = CaseEntry.View, HeightRequest = 0 };

			m_cellStackLayout.Children.Add(_scroll);
			// Index equals the entry's list position, so the third Add yields 2; after Clear,
			// numbering restarts at 0.
			CaseEntry.Index = m_entries.Count - 1;
		}

		public void Clear()
		{
			m_entries.Clear();
			m_cellStackLayout.Children.Clear();
		}

		/// <summary>
		/// Collapses everything at once with no animation and leaves the control's IsOpen, its
		/// CurrentIndex and the expand/collapse images unchanged.
		/// </summary>
		public void CloseAllEntries()
		{
			_scroll.HeightRequest = 0;
			foreach (var entry in m_entries)
			{
				entry.View.HeightRequest = 0;
				entry.IsOpen = false;
				entry.View.IsVisible = false;
			}
		}

		public void OnCellTouchUpInside(int cellIndex)
		{
			// cellIndex must be a valid position in the entry list, or the indexer throws. The
			// open state is captured before closing, so tapping an already-open entry only closes
			// it.
			var entry = m_entries[cellIndex];
			var selected = entry.IsOpen;

			//Close open views
			foreach (var open in m_entries.Where(e => e.IsOpen))
			{
				CloseCase(open);
				IsOpen = false;
				open.IsOpen = false;
				Update(open.Index, open.IsOpen);
			}

			if (!selected)
			{
				//Open view and set open state
				OpenCase(entry);
				IsOpen = true;
				entry.IsOpen = true;
				CurrentIndex = cellIndex;

				Update(entry.Index, entry.IsOpen);
			}
		}

		void Update(int cellIndex, bool selected)
		{
			try
			{
				SetExpandCollapse(selected, cellIndex);
			}
			catch (Exception)
			{
				throw;
			}
		}


		/// <summary>
		/// Looks up the images named Img_Expand and Img_Collapse in the entry's cell and shows
		/// exactly one of them; if either is missing, nothing changes.
		/// </summary>
		void SetExpandCollapse(bool selected, int presentCaseIndex)
		{
			if (m_entries.Count == 0)
				return;
			var collapse = m_entries[presentCaseIndex]?.Cell.FindByName<Xamarin.Forms.Image>("Img_Collapse");
			var expand = m_entries[presentCaseIndex]?.Cell.FindByName<Xamarin.Forms.Image>("Img_Expand");
			if (expand != null && collapse != null)
			{
				expand.IsVisible = selected;
				collapse.IsVisible = !selected;
			}
		}
		#endregion
		#endregion
		#region IDisposable

		private bool disposed = false;
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Records that disposal happened and releases the static SizeAction's hold on this control.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;
			// Removing the delegate stops the static SizeAction from referencing this control, and
			// the flag makes repeated calls do nothing.
			SizeAction -= new Action<double>(ScrollSize);
			disposed = true;
		}
		#endregion IDisposable
	}
}
