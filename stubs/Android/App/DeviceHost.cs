// Stand-in for the Android platform: the phone's side. Starts the app's launcher activity, lets the
// UI thread settle, lays out and draws the screen, finds views by id name, plays the user's taps,
// typing and buttons, and keeps what the phone shows besides the app (toasts, intents handed to
// other apps, crashes) and the device's settings (network, notifications, location permission).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.App
{
    /// <summary>
    /// Drives the app as the phone and its user would. The device program and the tests use the
    /// same calls: Start, Settle, FindViewByIdName, Tap, Touch, TypeText, Pick, Back, Up,
    /// ClickDialogButton, DescribeScreen; the records Toasts, ExternalIntents, Crashes; and the
    /// settings SetNetwork, NotificationsEnabled, LocationPermissionGranted, AndroidId.
    /// Every action runs on the UI thread and then lets it settle.
    /// </summary>
    public static class DeviceHost
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;

        private static readonly object gate = new object();
        private static readonly List<string> toasts = new List<string>();
        private static readonly List<Intent> externalIntents = new List<Intent>();
        private static readonly List<Exception> crashes = new List<Exception>();
        private static readonly List<Dialog> dialogs = new List<Dialog>();
        private static int describedToasts;
        private static int describedIntents;
        private static int describedCrashes;
        private static bool hooked;

        // ---- device settings ----

        /// <summary>Whether the device has a network (on unless turned off).</summary>
        public static bool NetworkAvailable { get; private set; } = true;

        /// <summary>Turns the device's network on or off; with it off the app's HTTP requests fail.</summary>
        public static void SetNetwork(bool on)
        {
            NetworkAvailable = on;
            HttpWatch.NetworkAvailable = on;
        }

        /// <summary>Whether the user allows the app's notifications.</summary>
        public static bool NotificationsEnabled { get; set; } = true;

        /// <summary>Whether the user granted the location permission.</summary>
        public static bool LocationPermissionGranted { get; set; } = true;

        /// <summary>The device's Android id (Settings.Secure.AndroidId).</summary>
        public static string AndroidId { get; set; } = "5f2c9b1e8a7d4c30";

        internal static Dictionary<string, NotificationChannel> NotificationChannels { get; } = new Dictionary<string, NotificationChannel>();

        internal static bool IsPermissionGranted(string permission)
        {
            if (permission == Android.Manifest.Permission.AccessFineLocation || permission == Android.Manifest.Permission.AccessCoarseLocation)
            {
                return LocationPermissionGranted;
            }
            if (permission == Android.Manifest.Permission.PostNotifications)
            {
                return NotificationsEnabled;
            }
            return true;
        }

        // ---- records ----

        /// <summary>Every toast shown, oldest first.</summary>
        public static IReadOnlyList<string> Toasts
        {
            get
            {
                lock (gate)
                {
                    return toasts.ToList();
                }
            }
        }

        /// <summary>Every intent handed to another app (browser, dialer, maps, market, settings), oldest first.</summary>
        public static IReadOnlyList<Intent> ExternalIntents
        {
            get
            {
                lock (gate)
                {
                    return externalIntents.ToList();
                }
            }
        }

        /// <summary>Exceptions that escaped the app's code on the UI thread (the app would have crashed), oldest first.</summary>
        public static IReadOnlyList<Exception> Crashes
        {
            get
            {
                lock (gate)
                {
                    return crashes.ToList();
                }
            }
        }

        internal static void RecordToast(string text)
        {
            lock (gate)
            {
                toasts.Add(text ?? "");
            }
        }

        internal static void RecordExternalIntent(Intent intent)
        {
            lock (gate)
            {
                externalIntents.Add(intent);
            }
        }

        private static void RecordCrash(Exception e)
        {
            lock (gate)
            {
                crashes.Add(e);
            }
            Console.Error.WriteLine("crash: " + e);
        }

        // ---- dialogs ----

        internal static void AddDialog(Dialog dialog)
        {
            lock (gate)
            {
                dialogs.Remove(dialog);
                dialogs.Add(dialog);
            }
        }

        internal static void RemoveDialog(Dialog dialog)
        {
            lock (gate)
            {
                dialogs.Remove(dialog);
            }
        }

        internal static void DismissDialogsOf(Activity activity)
        {
            List<Dialog> owned;
            lock (gate)
            {
                owned = dialogs.Where(d => d.Context == activity).ToList();
            }
            // As on Android, the windows of a finished activity are removed without dismiss listeners.
            foreach (Dialog dialog in owned)
            {
                dialog.Hide();
            }
        }

        /// <summary>The dialogs showing over the front activity, the topmost last.</summary>
        public static IReadOnlyList<Dialog> OpenDialogs
        {
            get
            {
                Activity front = FrontActivity;
                lock (gate)
                {
                    return dialogs.Where(d => !(d.Context is Activity owner) || owner == front).ToList();
                }
            }
        }

        /// <summary>The topmost dialog showing over the front activity, or null.</summary>
        public static Dialog OpenDialog
        {
            get { return OpenDialogs.LastOrDefault(); }
        }

        // ---- the app ----

        /// <summary>The activity in front, or null when the app has closed.</summary>
        public static Activity FrontActivity
        {
            get { return ActivityStack.Top; }
        }

        /// <summary>The activities of the app's task, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { return ActivityStack.Activities; }
        }

        /// <summary>
        /// Starts the app: notes its assembly, finds the activity marked [Activity(MainLauncher = true)],
        /// starts it as the launcher does and lets the UI thread settle.
        /// </summary>
        public static Activity Start(Assembly app)
        {
            AppResources.NoteAppAssembly(app);
            HttpWatch.Install();
            lock (gate)
            {
                if (!hooked)
                {
                    hooked = true;
                    UiThread.UnhandledException += RecordCrash;
                }
            }
            Type launcher = app.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            if (launcher == null)
            {
                throw new InvalidOperationException("No activity of " + app.GetName().Name + " has MainLauncher = true");
            }
            var intent = new Intent(Application.Context, launcher) { Action = Intent.ActionMain };
            intent.AddCategory(Intent.CategoryLauncher);
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
            Settle();
            return FrontActivity;
        }

        /// <summary>
        /// Closes every activity and dialog (the app is swiped away), forgets the records and puts
        /// the device settings back (network on, notifications and location allowed).
        /// </summary>
        public static void Stop()
        {
            UiThread.Invoke(() =>
            {
                List<Dialog> all;
                lock (gate)
                {
                    all = dialogs.ToList();
                }
                foreach (Dialog dialog in all)
                {
                    dialog.Hide();
                }
                ActivityStack.Reset();
            });
            Settle(TimeSpan.FromSeconds(5));
            lock (gate)
            {
                toasts.Clear();
                externalIntents.Clear();
                crashes.Clear();
                describedToasts = describedIntents = describedCrashes = 0;
            }
            SetNetwork(true);
            NotificationsEnabled = true;
            LocationPermissionGranted = true;
        }

        /// <summary>The longest Settle waits unless told otherwise.</summary>
        public static TimeSpan DefaultSettleTimeout { get; set; } = TimeSpan.FromSeconds(20);

        /// <summary>
        /// Runs the UI thread until its queue is empty and the app's pending work (async handlers,
        /// HTTP requests, thread-pool work) has finished, then lays out and draws the screen.
        /// Returns false when the timeout passed first. Timers due later do not count.
        /// </summary>
        public static bool Settle(TimeSpan? timeout = null)
        {
            var limit = timeout ?? DefaultSettleTimeout;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                TimeSpan left = limit - clock.Elapsed;
                bool idle = UiThread.WaitIdle(left > TimeSpan.Zero ? left : TimeSpan.Zero, TimeSpan.FromMilliseconds(120));
                UiThread.Invoke(LayoutAndDraw);
                if (!idle || clock.Elapsed >= limit)
                {
                    return false;
                }
                if (UiThread.IsIdle)
                {
                    return true;
                }
            }
        }

        /// <summary>Lets time pass (the UI thread runs meanwhile), then settles.</summary>
        public static void Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            Settle();
        }

        // ---- layout and drawing ----

        /// <summary>Measures, lays out and draws the front activity and the open dialogs.</summary>
        internal static void LayoutAndDraw()
        {
            Activity front = FrontActivity;
            if (front != null)
            {
                LayoutWindow(front.Window, 0, 0, ScreenWidth, MeasureSpecExactly(ScreenHeight));
            }
            foreach (Dialog dialog in OpenDialogs)
            {
                int width = ScreenWidth * 9 / 10;
                View decor = dialog.Window.DecorView;
                decor.Measure(MeasureSpecExactly(width), View.MeasureSpec.MakeMeasureSpec(ScreenHeight * 9 / 10, MeasureSpecMode.AtMost));
                int top = Math.Max(0, (ScreenHeight - decor.MeasuredHeight) / 2);
                LayoutWindow(dialog.Window, (ScreenWidth - width) / 2, top, width, MeasureSpecExactly(decor.MeasuredHeight));
            }
        }

        private static int MeasureSpecExactly(int size)
        {
            return View.MeasureSpec.MakeMeasureSpec(size, MeasureSpecMode.Exactly);
        }

        private static void LayoutWindow(Window window, int left, int top, int width, int heightSpec)
        {
            View decor = window.DecorView;
            window.Root.Left = left;
            window.Root.Top = top;
            decor.Measure(MeasureSpecExactly(width), heightSpec);
            decor.Layout(0, 0, decor.MeasuredWidth, decor.MeasuredHeight);
            decor.ViewTreeObserver.DispatchOnGlobalLayout();
            DrawTree(decor);
        }

        private static readonly Dictionary<Type, bool> drawsItself = new Dictionary<Type, bool>();

        /// <summary>True for views whose class overrides OnDraw or Draw (the app's custom views).</summary>
        private static bool DrawsItself(View view)
        {
            Type type = view.GetType();
            lock (drawsItself)
            {
                if (!drawsItself.TryGetValue(type, out bool draws))
                {
                    MethodInfo onDraw = type.GetMethod("OnDraw", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(Canvas) }, null);
                    MethodInfo draw = type.GetMethod("Draw", BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(Canvas) }, null);
                    draws = onDraw?.DeclaringType != typeof(View) || draw?.DeclaringType != typeof(View);
                    drawsItself[type] = draws;
                }
                return draws;
            }
        }

        private static void DrawTree(View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            if (view.DrawRequested && DrawsItself(view) && view.Width > 0 && view.Height > 0)
            {
                view.DrawRequested = false;
                var canvas = new Canvas(Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888));
                view.Draw(canvas);
                view.LastDrawing = canvas;
            }
            if (view is ViewGroup group)
            {
                foreach (View child in group.Children.ToList())
                {
                    DrawTree(child);
                }
            }
        }

        // ---- finding views ----

        private static IEnumerable<View> Roots()
        {
            foreach (Dialog dialog in OpenDialogs.Reverse())
            {
                yield return dialog.Window.DecorView;
            }
            Activity front = FrontActivity;
            if (front != null)
            {
                yield return front.Window.DecorView;
            }
        }

        private static IEnumerable<View> Walk(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                foreach (View child in group.Children.ToList())
                {
                    foreach (View inner in Walk(child))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>The id of an id name: the app's Resource.Id, or a framework id (home, button1...), or 0.</summary>
        public static int IdOfName(string idName)
        {
            int id = AppResources.IdOf("id", idName);
            if (id != 0)
            {
                return id;
            }
            FieldInfo field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => string.Equals(f.Name, idName, StringComparison.OrdinalIgnoreCase));
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>The id name of a view, or null.</summary>
        public static string IdNameOf(View view)
        {
            if (view == null || view.Id == View.NoId)
            {
                return null;
            }
            string name = AppResources.NameOf(view.Id);
            if (name == null)
            {
                FieldInfo field = typeof(Android.Resource.Id).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == view.Id);
                name = field == null ? null : "android:" + field.Name.ToLowerInvariant();
            }
            return name;
        }

        /// <summary>
        /// The views with that id name, in the open dialogs first (topmost first), then in the front
        /// activity, in tree order; only views shown on screen unless includeHidden.
        /// </summary>
        public static IReadOnlyList<View> FindViewsByIdName(string idName, bool includeHidden = false)
        {
            return UiThread.Invoke(() =>
            {
                int id = IdOfName(idName);
                if (id == 0)
                {
                    return (IReadOnlyList<View>)new List<View>();
                }
                return Roots().SelectMany(Walk).Where(v => v.Id == id && (includeHidden || v.IsShown)).ToList();
            });
        }

        /// <summary>
        /// The index-th view shown with that id name (dialogs first); with index 0 and none shown,
        /// the first hidden one; null when there is none.
        /// </summary>
        public static View FindViewByIdName(string idName, int index = 0)
        {
            IReadOnlyList<View> shown = FindViewsByIdName(idName);
            if (index < shown.Count)
            {
                return shown[index];
            }
            return index == 0 ? FindViewsByIdName(idName, true).FirstOrDefault() : null;
        }

        /// <summary>The view with that id name (ID or ID:N for the Nth match); throws when absent.</summary>
        public static View RequireView(string idSpec)
        {
            string name = idSpec;
            int index = 0;
            int colon = idSpec.LastIndexOf(':');
            if (colon > 0 && int.TryParse(idSpec.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
            {
                name = idSpec.Substring(0, colon);
                index = n;
            }
            if (IdOfName(name) == 0)
            {
                throw new ArgumentException("unknown id " + name);
            }
            View view = FindViewByIdName(name, index);
            if (view == null)
            {
                throw new ArgumentException("no view #" + idSpec + " on the screen");
            }
            return view;
        }

        // ---- the user's actions ----

        private static void RequireShown(View view)
        {
            if (!UiThread.Invoke(() => view.IsShown))
            {
                throw new InvalidOperationException("view " + Describe(view) + " is not shown");
            }
        }

        private static string Describe(View view)
        {
            string name = IdNameOf(view);
            return view.GetType().Name + (name != null ? " #" + name : "");
        }

        /// <summary>Taps the middle of the view (a press and release), as a finger does.</summary>
        public static void Tap(View view)
        {
            RequireShown(view);
            UiThread.Invoke(() => TouchAt(view, view.Width / 2f, view.Height / 2f, null));
            Settle();
        }

        /// <summary>Taps the view with that id name (ID or ID:N).</summary>
        public static void Tap(string idSpec)
        {
            Tap(RequireView(idSpec));
        }

        /// <summary>Presses and releases at (x, y) inside the view (its own pixels); the touch goes to the deepest view there.</summary>
        public static void Touch(View view, float x, float y)
        {
            RequireShown(view);
            UiThread.Invoke(() =>
            {
                View target = HitTest(view, x, y, out float tx, out float ty);
                TouchAt(target, tx, ty, null);
            });
            Settle();
        }

        /// <summary>Drags from one point to another inside the view (press, moves, release).</summary>
        public static void Drag(View view, float fromX, float fromY, float toX, float toY)
        {
            RequireShown(view);
            UiThread.Invoke(() =>
            {
                View target = HitTest(view, fromX, fromY, out float tx, out float ty);
                TouchAt(target, tx, ty, (toX - fromX, toY - fromY));
            });
            Settle();
        }

        private static View HitTest(View view, float x, float y, out float localX, out float localY)
        {
            localX = x;
            localY = y;
            if (view is ViewGroup group)
            {
                int scrollX = view is IScrollContainer scroll ? scroll.ScrollXOffset : 0;
                int scrollY = view is IScrollContainer scroll2 ? scroll2.ScrollYOffset : 0;
                for (int i = group.ChildCount - 1; i >= 0; i--)
                {
                    View child = group.GetChildAt(i);
                    float cx = x + scrollX - child.Left;
                    float cy = y + scrollY - child.Top;
                    if (child.Visibility == ViewStates.Visible && cx >= 0 && cy >= 0 && cx < child.Width && cy < child.Height)
                    {
                        return HitTest(child, cx, cy, out localX, out localY);
                    }
                }
            }
            return view;
        }

        /// <summary>
        /// Sends Down (then Moves when dragging) and Up to the view at (x, y); when the view does not
        /// take the touch, its parents are offered it in turn, as on Android.
        /// </summary>
        private static void TouchAt(View target, float x, float y, (float Dx, float Dy)? drag)
        {
            long now = UiThread.UptimeMillis;
            View view = target;
            float vx = x;
            float vy = y;
            while (view != null)
            {
                MotionEvent down = MotionEvent.Obtain(now, now, MotionEventActions.Down, vx, vy, MetaKeyStates.None);
                if (view.DispatchTouchEvent(down))
                {
                    float endX = vx;
                    float endY = vy;
                    if (drag.HasValue)
                    {
                        var history = new List<(float X, float Y)> { (vx, vy) };
                        const int steps = 5;
                        for (int i = 1; i <= steps; i++)
                        {
                            float mx = vx + drag.Value.Dx * i / steps;
                            float my = vy + drag.Value.Dy * i / steps;
                            MotionEvent move = MotionEvent.Obtain(now, now + i * 16, MotionEventActions.Move, mx, my, MetaKeyStates.None).WithHistory(history);
                            view.DispatchTouchEvent(move);
                            history = new List<(float X, float Y)> { (mx, my) };
                            endX = mx;
                            endY = my;
                        }
                    }
                    view.DispatchTouchEvent(MotionEvent.Obtain(now, now + 100, MotionEventActions.Up, endX, endY, MetaKeyStates.None));
                    return;
                }
                if (!(view.Parent is View parent))
                {
                    return;
                }
                vx += view.Left - (parent is IScrollContainer scroll ? scroll.ScrollXOffset : 0);
                vy += view.Top - (parent is IScrollContainer scroll2 ? scroll2.ScrollYOffset : 0);
                view = parent;
            }
        }

        /// <summary>Types text into a field (replacing what it held); a DatePicker takes a date.</summary>
        public static void TypeText(View view, string text)
        {
            RequireShown(view);
            UiThread.Invoke(() =>
            {
                if (!view.Enabled)
                {
                    throw new InvalidOperationException("view " + Describe(view) + " is disabled");
                }
                if (view is DatePicker picker)
                {
                    picker.DateTime = DateTime.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (view is EditText field)
                {
                    field.Text = text;
                }
                else
                {
                    throw new InvalidOperationException("view " + Describe(view) + " takes no typing");
                }
            });
            Settle();
        }

        /// <summary>Presses the keyboard's action key (Done, Go...) in a field.</summary>
        public static void PressImeAction(View view, ImeAction action)
        {
            RequireShown(view);
            UiThread.Invoke(() => ((TextView)view).OnEditorAction(action));
            Settle();
        }

        /// <summary>Picks item N (from 0) of a spinner, a list, or the rows of another list view (a recycler view).</summary>
        public static void Pick(View view, int position)
        {
            RequireShown(view);
            View row = UiThread.Invoke(() =>
            {
                if (view is Spinner spinner)
                {
                    if (position < 0 || position >= spinner.Count)
                    {
                        throw new ArgumentOutOfRangeException(nameof(position), "the spinner has " + spinner.Count + " items");
                    }
                    spinner.SetSelection(position);
                    return null;
                }
                if (view is ListView list)
                {
                    if (position < 0 || position >= list.ChildCount)
                    {
                        throw new ArgumentOutOfRangeException(nameof(position), "the list has " + list.ChildCount + " rows");
                    }
                    View listRow = list.GetChildAt(position);
                    list.PerformItemClick(listRow, position, list.GetItemIdAtPosition(position));
                    return null;
                }
                if (view is ViewGroup group)
                {
                    if (position < 0 || position >= group.ChildCount)
                    {
                        throw new ArgumentOutOfRangeException(nameof(position), "the view has " + group.ChildCount + " rows");
                    }
                    return group.GetChildAt(position);
                }
                throw new InvalidOperationException("view " + Describe(view) + " has no items");
            });
            if (row != null)
            {
                Tap(row);
            }
            Settle();
        }

        /// <summary>The back button: cancels the open dialog, else goes back from the front activity.</summary>
        public static void Back()
        {
            UiThread.Invoke(() =>
            {
                Dialog dialog = OpenDialog;
                if (dialog != null)
                {
                    dialog.OnBackPressed();
                }
                else
                {
                    FrontActivity?.OnBackPressed();
                }
            });
            Settle();
        }

        /// <summary>The action bar's Up button (Android.Resource.Id.Home) of the front activity.</summary>
        public static void Up()
        {
            UiThread.Invoke(() => FrontActivity?.OnOptionsItemSelected(new MenuItem(Android.Resource.Id.Home, "Up")));
            Settle();
        }

        /// <summary>Clicks a button of the open AlertDialog.</summary>
        public static void ClickDialogButton(DialogButtonType which)
        {
            Button button = UiThread.Invoke(() => (OpenDialog as AlertDialog)?.GetButton((int)which));
            if (button == null || !UiThread.Invoke(() => button.IsShown))
            {
                throw new InvalidOperationException("the open dialog has no " + which.ToString().ToLowerInvariant() + " button");
            }
            Tap(button);
        }

        /// <summary>Clicks the info window of map marker N (from 0) of the map on the screen.</summary>
        public static void ClickMapMarker(int index)
        {
            UiThread.Invoke(() =>
            {
                var mapView = Roots().SelectMany(Walk).OfType<Android.Gms.Maps.MapView>().FirstOrDefault(v => v.IsShown);
                if (mapView?.Map == null)
                {
                    throw new InvalidOperationException("no map on the screen");
                }
                IReadOnlyList<Android.Gms.Maps.Model.Marker> markers = mapView.Map.Markers;
                if (index < 0 || index >= markers.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index), "the map has " + markers.Count + " markers");
                }
                mapView.Map.PerformInfoWindowClick(markers[index]);
            });
            Settle();
        }

        // ---- what the screen shows ----

        /// <summary>
        /// The screen as text: the front activity's class and its visible views (type, #id, text or
        /// hint, checked, disabled, image), what custom views drew, the open dialogs with their
        /// views and buttons, and the toasts, intents to other apps and crashes new since the last call.
        /// </summary>
        public static string DescribeScreen()
        {
            return UiThread.Invoke(() =>
            {
                var text = new StringBuilder();
                Activity front = FrontActivity;
                text.AppendLine("activity: " + (front == null ? "(none: the app is closed)" : front.GetType().FullName + (string.IsNullOrEmpty(front.Title) ? "" : " \"" + front.Title + "\"")));
                if (front != null)
                {
                    DescribeChildren((ViewGroup)front.Window.DecorView, 1, text);
                }
                foreach (Dialog dialog in OpenDialogs)
                {
                    text.AppendLine("dialog: " + dialog.GetType().Name + (string.IsNullOrEmpty(dialog.Title) ? "" : " \"" + dialog.Title + "\""));
                    DescribeChildren((ViewGroup)dialog.Window.DecorView, 1, text);
                    if (dialog is AlertDialog alert)
                    {
                        foreach (DialogButtonType which in new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral })
                        {
                            string label = alert.ButtonText(which);
                            if (label != null)
                            {
                                text.AppendLine("  button " + which.ToString().ToLowerInvariant() + ": \"" + label + "\"");
                            }
                        }
                    }
                }
                lock (gate)
                {
                    foreach (string toast in toasts.Skip(describedToasts))
                    {
                        text.AppendLine("toast: \"" + toast + "\"");
                    }
                    foreach (Intent intent in externalIntents.Skip(describedIntents))
                    {
                        text.AppendLine("intent to another app: " + intent.Action + " " + intent.DataString);
                    }
                    foreach (Exception crash in crashes.Skip(describedCrashes))
                    {
                        text.AppendLine("crash: " + crash.GetType().Name + ": " + crash.Message);
                    }
                    describedToasts = toasts.Count;
                    describedIntents = externalIntents.Count;
                    describedCrashes = crashes.Count;
                }
                return text.ToString();
            });
        }

        private static void DescribeChildren(ViewGroup group, int depth, StringBuilder text)
        {
            foreach (View child in group.Children)
            {
                DescribeTree(child, depth, text);
            }
        }

        private static void DescribeTree(View view, int depth, StringBuilder text)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }
            string line = DescribeView(view);
            if (line != null)
            {
                text.Append(' ', depth * 2).AppendLine(line);
                if (view.LastDrawing != null)
                {
                    foreach (Canvas.DrawnItem item in view.LastDrawing.Drawn)
                    {
                        if (item.Kind == "text" || item.Kind == "bitmap")
                        {
                            text.Append(' ', depth * 2 + 2).AppendLine("drew " + item);
                        }
                    }
                }
                if (view is Android.Gms.Maps.MapView map && map.Map != null)
                {
                    IReadOnlyList<Android.Gms.Maps.Model.Marker> markers = map.Map.Markers;
                    for (int i = 0; i < markers.Count; i++)
                    {
                        text.Append(' ', depth * 2 + 2).AppendLine("marker " + i + ": \"" + markers[i].Title + "\" " + markers[i].Snippet);
                    }
                }
                depth++;
            }
            if (view is ViewGroup group && !(view is Spinner))
            {
                DescribeChildren(group, depth, text);
            }
        }

        /// <summary>One line for a view worth showing, or null for a plain container.</summary>
        private static string DescribeView(View view)
        {
            string name = IdNameOf(view);
            var parts = new List<string>();
            switch (view)
            {
                case TextView textView:
                    if (textView.Text.Length > 0)
                    {
                        parts.Add("\"" + textView.Text.Replace("\n", "\\n") + "\"");
                    }
                    else if (!string.IsNullOrEmpty(textView.Hint))
                    {
                        parts.Add("hint \"" + textView.Hint + "\"");
                    }
                    if (textView is CompoundButton compound && compound.Checked)
                    {
                        parts.Add("[checked]");
                    }
                    break;
                case ImageView image:
                    if (image.ImageResourceId != 0)
                    {
                        parts.Add("image " + AppResources.NameOf(image.ImageResourceId));
                    }
                    else if (image.Drawable != null)
                    {
                        parts.Add("image " + image.Drawable);
                    }
                    break;
                case Spinner spinner:
                    parts.Add("selected \"" + spinner.SelectedItem + "\" of [" + string.Join(", ", spinner.ItemTexts.Select(t => "\"" + t + "\"")) + "]");
                    break;
                case DatePicker picker:
                    parts.Add(picker.DateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    break;
                case Android.Webkit.WebView web:
                    parts.Add("url " + web.Url);
                    break;
                case Android.Gms.Maps.MapView map:
                    parts.Add((map.Map?.Markers.Count ?? 0) + " markers");
                    break;
            }
            if (view.BackgroundResourceId != 0 && (view is ImageView || view is Button))
            {
                parts.Add("background " + AppResources.NameOf(view.BackgroundResourceId));
            }
            if (!view.Enabled)
            {
                parts.Add("[disabled]");
            }
            bool custom = view.GetType().Assembly != typeof(View).Assembly;
            if (name == null && parts.Count == 0 && !custom && !(view is ImageView) && !(view is ListView))
            {
                return null;
            }
            string head = view.GetType().Name + (name != null ? " #" + name : "");
            return parts.Count == 0 ? head : head + " " + string.Join(" ", parts);
        }
    }
}
