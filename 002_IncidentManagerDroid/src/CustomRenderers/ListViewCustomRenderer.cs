using System;
using Android.Content;
using Android.Views;
using IncidentManager.CustomClasses;
using IncidentManager.Droid.CustomRenderers;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

[assembly: ExportRenderer(typeof(CustomListView), typeof(ListViewCustomRenderer))]
namespace IncidentManager.Droid.CustomRenderers
{
    public class ListViewCustomRenderer : ViewCellRenderer
    {
        View _cellCore;

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
        {
            // Keeps the view that was handed back so that later property changes recolour the same
            // row.
            _cellCore = base.GetCellCore(item, convertView, parent, context);

            return _cellCore;
        }

        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Alpha runs from 0 to 1, so 0.7 keeps the red mostly opaque while the row content
            // stays visible.
            _cellCore.SetBackgroundColor(Color.FromRgba(Color.Red.R, Color.Red.G, Color.Red.B, 0.7).ToAndroid());

            // Runs the reset in a task so the handler returns at once and the flash lasts 500 ms;
            // the view itself is only touched on the main thread.
            Task.Run(async () => {
                await Task.Delay(500);

                Device.BeginInvokeOnMainThread(() => _cellCore.SetBackgroundColor(Color.Transparent.ToAndroid()));
            });
        }
    }
}
