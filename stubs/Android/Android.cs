// Stand-in for the Android API on a device that doesn't exist here: only the members that src/
// calls, doing plain work on the stand-in device (Phone.cs). It is not Android.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        protected internal virtual void OnCreate(Bundle savedInstanceState) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>The app has one activity, so finishing it ends the app.</summary>
        public void Finish() => Environment.Exit(0);
    }

    public class AlertDialog : IDialogInterface
    {
        internal View View;

        public class Builder
        {
            View view;

            public Builder(Context context) { }

            public Builder SetView(View view)
            {
                this.view = view;
                return this;
            }

            public AlertDialog Show()
            {
                var dialog = new AlertDialog { View = view };
                Phone.Dialogs.Add(dialog);
                return dialog;
            }
        }

        public void Dismiss() => Phone.Dialogs.Remove(this);

        /// <summary>
        /// Ignored in this stub; Android cancels the dialog on a touch outside it when this is
        /// true.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }

        public T FindViewById<T>(int id) where T : View => View.FindViewById<T>(id);
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string LayoutInflaterService = "layout_inflater";

        public Res.Resources Resources { get; } = new Res.Resources();

        /// <summary>
        /// Names other than the layout inflater give null in this stub, while Android returns a
        /// system service for each of its other defined names.
        /// </summary>
        public object GetSystemService(string name) => name == LayoutInflaterService ? new LayoutInflater(this) : null;
    }

    public interface IDialogInterface
    {
        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface dialog);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Configuration Configuration { get; } = new Configuration();
    }

    public class Configuration
    {
        public Java.Util.Locale Locale => new Java.Util.Locale();
    }
}

namespace Java.Util
{
    /// <summary>The device's locale, taken from the UI culture, written as Android writes it (zh_TW).</summary>
    public class Locale
    {
        public override string ToString() => CultureInfo.CurrentUICulture.Name.Replace('-', '_');
    }
}

namespace Java.Lang
{
    public interface ICharSequence { }
}

namespace Android.OS
{
    public class Bundle { }

    public class Handler { }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }

    /// <summary>Names the app's Resource class, as the generated Resource.designer.cs does.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) { FullName = fullName; }
        public string FullName { get; }
        public bool IsApplication { get; set; }
    }
}

namespace Android.Graphics
{
    /// <summary>FingerPrint_Android imports this namespace and calls nothing of it.</summary>
    public struct Color { }
}

namespace Android.Util
{
    /// <summary>Writes to the terminal, as logcat would.</summary>
    public static class Log
    {
        public static void Info(string tag, string msg) => Console.WriteLine("I/" + tag + ": " + msg);

        public static void Debug(string tag, string format, params object[] args) => Console.WriteLine("D/" + tag + ": " + string.Format(format, args));

        public static void Error(string tag, string msg) => Console.WriteLine("E/" + tag + ": " + msg);
    }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
        internal string IdName;
        internal readonly List<View> Children = new List<View>();

        public event EventHandler Click;

        internal void PerformClick() => Click?.Invoke(this, EventArgs.Empty);

        internal IEnumerable<View> All() => new[] { this }.Concat(Children.SelectMany(c => c.All()));

        public T FindViewById<T>(int id) where T : View => (T)All().FirstOrDefault(v => v.Id == id);
    }

    public class ViewGroup : View { }

    /// <summary>
    /// Builds views from the app's own layout XML, packed into the app as an embedded resource
    /// "layout/NAME.xml", where NAME is the layout's name in the app's Resource class.
    /// </summary>
    public class LayoutInflater
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Assembly app;
        readonly Type resource;

        internal LayoutInflater(Context context)
        {
            app = context.GetType().Assembly;
            resource = app.GetType(app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>().FullName);
        }

        /// <summary>
        /// The root is ignored here: the built view comes back unattached, whereas Android attaches
        /// the inflated layout to a non-null root and returns that root.
        /// </summary>
        public View Inflate(int resource, ViewGroup root)
        {
            string name = this.resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == resource).Name;
            using (var xml = app.GetManifestResourceStream("layout/" + name + ".xml"))
                return Build(XElement.Load(xml));
        }

        View Build(XElement element)
        {
            // Only Button and TextView get their own classes, and only android:text and android:id
            // are read; Android builds the class each tag names, with all its attributes.
            View view = element.Name.LocalName == "Button" ? new Widget.Button()
                : element.Name.LocalName == "TextView" ? new Widget.TextView()
                : element.HasElements ? new ViewGroup() : new View();
            if (view is Widget.TextView text)
                text.Text = (string)element.Attribute(android + "text");
            string id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.IdName = id.Substring(id.IndexOf('/') + 1);
                view.Id = (int)resource.GetNestedType("Id").GetField(view.IdName).GetValue(null);
            }
            foreach (XElement child in element.Elements())
                view.Children.Add(Build(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public string Text { get; set; }
    }

    public class Button : TextView { }
}
