using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Fragment = Android.Support.V4.App.Fragment;

namespace SelneNix.Droid
{
    /// <summary>
    /// Sets each View-typed property (public or not) whose name matches a Resource.Id field to the
    /// view with that id; the exact name wins over a match that differs only in case. A property
    /// without a matching id, or whose view is not in the layout, is left null.
    /// </summary>
    public static class ControlFetcherMixin
    {
        public static void WireUpControlsLocal(this Activity activity, ReactiveUI.ControlFetcherMixin.ResolveStrategy resolveMembers = ReactiveUI.ControlFetcherMixin.ResolveStrategy.Implicit)
            => WireUp(activity, id => activity.FindViewById(id));

        public static void WireUpControlsLocal(this Fragment fragment, View inflatedView)
            => WireUp(fragment, id => inflatedView.FindViewById(id));

        public static void WireUpControlsLocal(this RecyclerView.ViewHolder viewHolder)
            => WireUp(viewHolder, id => viewHolder.ItemView.FindViewById(id));

        static void WireUp(object target, Func<int, View> findViewById)
        {
            var ids = typeof(Resource.Id).GetFields(BindingFlags.Public | BindingFlags.Static);
            var properties = target.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(property => typeof(View).IsAssignableFrom(property.PropertyType) && property.CanWrite);

            foreach (var property in properties)
            {
                var id = ids.FirstOrDefault(field => field.Name == property.Name)
                      ?? ids.FirstOrDefault(field => string.Equals(field.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                if (id != null)
                    property.SetValue(target, findViewById((int)id.GetValue(null)));
            }
        }
    }
}
