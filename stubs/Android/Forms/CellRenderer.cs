// Stand-in for Xamarin.Forms' Android cell renderer (the Android platform cannot run here):
// GetCell makes the row's view through GetCellCore and reports every property change of the
// cell to OnCellPropertyChanged. GetRenderer finds the renderer exported for a cell type.

using System;
using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class CellRenderer : IRegisterable
    {
        Cell _cell;

        // A new renderer of the type exported for the cell's type (or a base type), or a
        // ViewCellRenderer when none is exported. Keep one renderer per row.
        public static CellRenderer GetRenderer(Cell cell)
        {
            if (cell == null)
            {
                throw new ArgumentNullException(nameof(cell));
            }

            var rendererType = Registrar.Registered.GetHandlerType(cell.GetType());
            if (rendererType != null && typeof(CellRenderer).IsAssignableFrom(rendererType))
            {
                return (CellRenderer)Activator.CreateInstance(rendererType);
            }

            return new ViewCellRenderer();
        }

        public AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            var view = GetCellCore(item, convertView, parent, context);

            if (_cell != item)
            {
                if (_cell != null)
                {
                    _cell.PropertyChanged -= CellPropertyChanged;
                }

                _cell = item;

                if (_cell != null)
                {
                    _cell.PropertyChanged += CellPropertyChanged;
                }
            }

            return view;
        }

        protected virtual AView GetCellCore(Cell item, AView convertView, AViewGroup parent, Context context)
        {
            return convertView ?? new AView();
        }

        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void CellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCellPropertyChanged(sender, e);
        }
    }
}
