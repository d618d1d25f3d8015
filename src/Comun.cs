/*
 * Static Android helpers that act on NovaActivity.CurrentActivity: bitmap decoding, lenient number
 * conversion and range checks, device and package info, modal dialogs, toasts, one shared wait
 * dialog, share intents and soft keyboard control. LoadHardInfo fills the fields behind DeviceId,
 * Fabricante, Modelo, OSVersion, PackageVer and PackageName; they read null until it runs. The
 * share methods show the wait dialog, build and start their intent on a thread pool thread, and
 * close the dialog from there. ShowWait and ShowWaitClose are synchronized, so only one caller at
 * a time replaces the shared dialogEspera reference.
 */
using System;
using System.Linq;
using System.Text;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using System.Threading;
using Android.Provider;
using Android.Telephony;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using System.Runtime.CompilerServices;

namespace NovaSmartPhone.Android
{
    class Comun
    {
        private static string _DeviceId;

        private static string _Fabricante;
        private static string _Modelo;
        private static string _OSVersion;
        private static string _PackageVer;
        private static string _PackageName;

        # region Utilidades

        /// <summary>
        /// Decodes the whole array. A null array throws at array.Length, and bytes that are not an
        /// image make BitmapFactory return null.
        /// </summary>
        public static Bitmap decodeImage(byte[] array)
        {
            BitmapFactory.Options bopt = new BitmapFactory.Options();
            bopt.InDither = false;     //Disable Dithering mode
            bopt.InPurgeable = true;   //Tell to gc that whether it needs free memory, the Bitmap can be cleared (Like Idisposable)
            bopt.InInputShareable = true;  //Which kind of reference will be used to recover the Bitmap data after being clear, when it will be used in the future
            return BitmapFactory.DecodeByteArray(array, 0, array.Length, bopt);
        }

        /// <summary>
        /// Decimal conversion comes first, so numeric strings and doubles are rounded rather than
        /// truncated. Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4. If that
        /// throws, Convert.ToInt32 is tried, and if that also fails Defecto is returned, so no
        /// exception escapes. A null input converts to 0, not Defecto.
        /// </summary>
        public static int ToInt(object Entrada, int Defecto = 0)
        {
            int Retorno = Defecto;
            try
            {
                Retorno = (int)Math.Round(Convert.ToDecimal(Entrada), 0);
            }
            catch
            {
                try
                {
                    Retorno = Convert.ToInt32(Entrada);
                }
                catch
                {
                    Retorno = Defecto;
                }
            }

            return Retorno;
        }

        /// <summary>
        /// The tolerance is PorcentajeDiferencia times Entrada, rounded by ToInt. For example,
        /// Entrada 200, Comparacion 210 and 0.1 give a tolerance of 20, so the range is 190 to 230
        /// and the result is true.
        /// </summary>
        public static bool IntBetween(int Entrada, int Comparacion, float PorcentajeDiferencia)
        {
            return IntBetween(Entrada, Comparacion, ToInt(Entrada*PorcentajeDiferencia, 0));
        }

        /// <summary>
        /// Bounds are inclusive: the result is true when Entrada lies from Comparacion minus
        /// Diferencia through Comparacion plus Diferencia. A negative Diferencia leaves the range
        /// empty, so the result is always false.
        /// </summary>
        public static bool IntBetween(int Entrada, int Comparacion, int Diferencia)
        {
            bool bret = true;
            if (Entrada < (Comparacion - Diferencia) || Entrada > (Comparacion + Diferencia))
            {
                bret = false;
            }
            return bret;
        }

        /// <summary>
        /// Raised with a null sender at the end of LoadHardInfo, after every device and package
        /// field has been set.
        /// </summary>
        public static event EventHandler LoadHardInfoCargado;

        /// <summary>
        /// The Android ID setting is read twice and kept only if both reads match. If the telephony
        /// service reports a device id, that id replaces it, again kept only if two reads match; a
        /// mismatch clears the id to empty and also drops the Android ID. Exceptions from either
        /// source are swallowed. The Build and package reads have no guard, so a failure there
        /// propagates and the event is not raised.
        /// </summary>
        public static void LoadHardInfo()
        {
            _DeviceId = "";
            if (string.IsNullOrEmpty(_DeviceId) ||  _DeviceId.Replace("0","").Length == 0)
            {
                try
                {
                    _DeviceId = Settings.System.GetString(NovaActivity.CurrentActivity.ContentResolver, global::Android.Provider.Settings.System.AndroidId);
                    var deviceid = Settings.System.GetString(NovaActivity.CurrentActivity.ContentResolver, global::Android.Provider.Settings.System.AndroidId);
                    if (_DeviceId != deviceid)
                        _DeviceId = "";
                }
                catch
                {
                }
            }

            // A setting that is absent comes back as null, so the id is normalized to empty here.
            if (_DeviceId == null)
                _DeviceId = "";

            try
            {
                var deviceTelephone = (TelephonyManager)NovaActivity.CurrentActivity.GetSystemService(Context.TelephonyService);
                if (deviceTelephone.DeviceId != null)
                {
                    _DeviceId = deviceTelephone.DeviceId;
                    var deviceid2 = ((TelephonyManager)NovaActivity.CurrentActivity.GetSystemService(Context.TelephonyService)).DeviceId;
                    if (_DeviceId != deviceid2)
                        _DeviceId = "";
                }
            }
            catch
            { }


            _Fabricante = Build.Manufacturer;
            _Modelo = Build.Model;
            _OSVersion = Build.VERSION.Release;
            
            _PackageVer = NovaActivity.CurrentActivity.PackageManager.GetPackageInfo(NovaActivity.CurrentActivity.PackageName, PackageInfoFlags.MetaData).VersionName;
            _PackageName = NovaActivity.CurrentActivity.PackageName;


            if (LoadHardInfoCargado != null) { LoadHardInfoCargado(null, new EventArgs());}
        }

        public static string DeviceId { get { return _DeviceId; } }
        public static string Fabricante { get { return _Fabricante; } }
        public static string Modelo { get { return _Modelo; } }
        public static string OSVersion { get { return _OSVersion; } }
        public static string PackageVer { get { return _PackageVer; } }
        public static string PackageName { get { return _PackageName; } }

        /// <summary>
        /// Returns the distance from Valor to the nearer bound. Valor 7 with Min 0 and Max 10 gives
        /// the smaller of 3 and 7, which is 3. A Valor past a bound gives a negative result: Valor
        /// 12 gives -2.
        /// </summary>
        public static int NumeroMaxCercado(int Valor, int Min, int Max)
        {
            int Dif1 = Max - Valor;
            int Dif2 = Valor - Min;
            if (Dif1 < Dif2) { return Dif1; }
            return Dif2;
        }

        /// <summary>
        /// Returns the element of Valores closest to Valor by absolute difference. On a tie the
        /// earlier element wins, because only a strictly smaller distance replaces it. Valor 7 with
        /// {0, 5, 10} gives distances 7, 2 and 3, so the result is 5. An empty array returns Valor
        /// itself.
        /// </summary>
        public static int NumeroMaxCercado(int Valor, int[] Valores)
        {
            int Valorfinal = Valor;
            int Valorminfinal = int.MaxValue;
            foreach (int V in Valores)
            {
                int Valormin = Valor - V;
                if (Valormin < 0) { Valormin *= -1; }
                if (Valorminfinal > Valormin)
                {
                    Valorminfinal = Valormin;
                    Valorfinal = V;
                }
            }
            return Valorfinal;
        }

        #region Modales

        public static void ShowMessage(string Mensaje) { ShowMessage(Mensaje, "Nova SmartPhone", false); }
        public static void ShowMessage(string Mensaje, string Titulo) { ShowMessage(Mensaje, Titulo, false); }

        /// <summary>
        /// The dialog closes on back or on a touch outside. With esHtml the message goes through
        /// Html.FromHtml into a custom TextView, with white 16 sp text and 10 px padding, in place
        /// of the plain message area.
        /// </summary>
        public static void ShowMessage(string Mensaje, string Titulo, bool esHtml)
        {
            AlertDialog alertDialog = new AlertDialog.Builder(NovaActivity.CurrentActivity).Create();
            alertDialog.SetCancelable(true);
            alertDialog.SetCanceledOnTouchOutside(true);
            alertDialog.SetIcon(Resource.Drawable.icon);
            alertDialog.SetTitle(Titulo);

            if (esHtml)
            {
                global::Android.Widget.TextView tv = new TextView(NovaActivity.CurrentActivity);
                tv.SetTextColor(Color.White);
                tv.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
                tv.SetPadding(10, 10, 10, 10);
                tv.SetText(global::Android.Text.Html.FromHtml(Mensaje), global::Android.Widget.TextView.BufferType.Spannable);
                alertDialog.SetView(tv);
            }
            else
            {
                alertDialog.SetMessage(Mensaje);
            }
            alertDialog.Show();
        }

        /// <summary>
        /// Shows Mensaje above a single-line EditText. Aceptar calls ShowInputPromptFinalizado with
        /// the entered text as sender and null args, so the handler must cast sender to string.
        /// Cancelar, back or a touch outside close the dialog without calling it.
        /// </summary>
        public static void ShowInputPrompt(string Mensaje, string Titulo, EventHandler ShowInputPromptFinalizado)
        {
            AlertDialog alertDialog = new AlertDialog.Builder(NovaActivity.CurrentActivity).Create();
            alertDialog.SetCancelable(true);
            alertDialog.SetCanceledOnTouchOutside(true);
            alertDialog.SetIcon(Resource.Drawable.icon);
            alertDialog.SetTitle(Titulo);

            LinearLayout PromptView = new LinearLayout(NovaActivity.CurrentActivity);
            PromptView.Orientation = Orientation.Vertical;

            EditText input = new EditText(NovaActivity.CurrentActivity);
            input.SetSingleLine(true);
            input.SetPadding(10, 10, 10, 10);

            TextView tv = new TextView(NovaActivity.CurrentActivity);
            tv.SetTextColor(Color.White);
            tv.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
            tv.SetPadding(10, 10, 10, 10);
            tv.Text = Mensaje;
            PromptView.AddView(tv);
            PromptView.AddView(input);
            alertDialog.SetView(PromptView);

            alertDialog.SetButton("Aceptar", (e, s) =>
            {
                if (ShowInputPromptFinalizado != null) { ShowInputPromptFinalizado(input.Text, null); }
                alertDialog.Cancel();
            });
            alertDialog.SetButton2("Cancelar", (e, s) =>
            {
                alertDialog.Cancel();
            });
            alertDialog.Show();
        }

   
        /// <summary>
        /// The one-handler overload shows only Aceptar. The overloads that take a negative handler
        /// add Cancelar, even when that handler is null.
        /// </summary>
        public static void ShowPregunta(string Mensaje, string Titulo, EventHandler RespuestaPositiva) { ShowPregunta(Mensaje, Titulo, RespuestaPositiva, null, null, false); }
        public static void ShowPregunta(string Mensaje, string Titulo, EventHandler RespuestaPositiva, EventHandler RespuestaNegativa) { ShowPregunta(Mensaje, Titulo, RespuestaPositiva, RespuestaNegativa, null, true); }
        public static void ShowPregunta(string Mensaje, string Titulo, EventHandler RespuestaPositiva, EventHandler RespuestaNegativa, object Sender) { ShowPregunta(Mensaje, Titulo, RespuestaPositiva, RespuestaNegativa, Sender, true); }
        /// <summary>
        /// Both handlers receive Sender and null event args, and each button cancels the dialog
        /// after its handler returns.
        /// </summary>
        public static void ShowPregunta(string Mensaje, string Titulo, EventHandler RespuestaPositiva, EventHandler RespuestaNegativa, object Sender, bool DosBotones)
        {
            AlertDialog alertDialog = new AlertDialog.Builder(NovaActivity.CurrentActivity).Create();
            alertDialog.SetTitle(Titulo);
            alertDialog.SetMessage(Mensaje);
            alertDialog.SetButton("Aceptar", (e, s) =>
            {
                if (RespuestaPositiva != null) { RespuestaPositiva(Sender, null); }
                alertDialog.Cancel();
            });
            if (DosBotones)
            {
                alertDialog.SetButton2("Cancelar", (e, s) =>
                {
                    if (RespuestaNegativa != null) { RespuestaNegativa(Sender, null); }
                    alertDialog.Cancel();
                });
            }
            alertDialog.SetIcon(Resource.Drawable.icon);
            alertDialog.Show();
        }

        /// <summary>
        /// Inflates toast_layout, fills its image and text, and keeps the Toast in the static
        /// field. CancelToast can therefore cancel only the most recent toast.
        /// </summary>
        public static void ShowToast(string Mensaje)
        {
            View layout = NovaActivity.CurrentActivity.LayoutInflater.Inflate(Resource.Layout.toast_layout, (ViewGroup)NovaActivity.CurrentActivity.FindViewById(Resource.Id.toast_layout_root));
            ImageView image = (ImageView)layout.FindViewById(Resource.Id.image);
            image.SetImageResource(Resource.Drawable.icon);
            TextView text = (TextView)layout.FindViewById(Resource.Id.text);
            text.Text = Mensaje;
            toast = new Toast(NovaActivity.CurrentActivity);
            toast.Duration = ToastLength.Long;
            toast.View = layout;
            toast.Show();
        }

        private static Toast toast;

        public static void CancelToast()
        {

            if (toast != null) { toast.Cancel(); }
        }

        #endregion

        /// <summary>
        /// Only one wait dialog exists at a time: ShowWait closes any current one before creating
        /// the next. ShowWaitClose clears the field even if dismissing throws, so a later call
        /// never touches a stale dialog.
        /// </summary>
        private static ProgressDialog dialogEspera = null;
        public static void ShowWait() { ShowWait("Cargando..."); }
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ShowWait(string Mensaje)
        {
            ShowWaitClose();

            dialogEspera = new ProgressDialog(NovaActivity.CurrentActivity);
            dialogEspera.SetCancelable(true);
            dialogEspera.SetMessage(Mensaje);
            dialogEspera.Show();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void ShowWaitClose()
        {
            if (dialogEspera != null)
            {
                try
                {
                    if (dialogEspera.IsShowing)
                    {
                        dialogEspera.Dismiss();
                    }
                }
                catch { }
                dialogEspera = null;
            }
        }

        /// <summary>
        /// Builds the body from the version, device and id properties; before LoadHardInfo runs
        /// they are null and appear as empty text. A send intent with a text/html type, a subject
        /// and a fixed recipient is started through a chooser on a thread pool thread, and the wait
        /// dialog is closed from that thread.
        /// </summary>
        public static void Contacto()
        {
            ShowWait();
            string Cuerpo = "";
            Cuerpo += "\nNova SmartPhone Android V" + PackageVer;
            Cuerpo += "\n" + Fabricante + " " + Modelo + " Android V" + OSVersion;
            Cuerpo += "\n" + DeviceId;
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.SetType("text/html");
                emailIntent.PutExtra(global::Android.Content.Intent.ExtraSubject, "Contacto");
                emailIntent.PutExtra(global::Android.Content.Intent.ExtraText, Cuerpo);
                emailIntent.PutExtra(Intent.ExtraEmail, new string[] { "soporte@soporte-app.example" });
                NovaActivity.CurrentActivity.StartActivity(Intent.CreateChooser(emailIntent, "Contactar por..."));
                ShowWaitClose();
            });
        }
   

        /// <summary>
        /// Plain-text share through the system chooser, with Titulo as the subject and Cuerpo as
        /// the text.
        /// </summary>
        public static void Compartir(string Titulo, string Cuerpo)
        {
            ShowWait();
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Intent shareIntent = new Intent(Intent.ActionSend);
                shareIntent.SetType("text/plain");
                shareIntent.PutExtra(Intent.ExtraSubject, Titulo);
                shareIntent.PutExtra(Intent.ExtraText, Cuerpo);
                NovaActivity.CurrentActivity.StartActivity(Intent.CreateChooser(shareIntent, "Compartir con..."));
                ShowWaitClose();
            });
        }

        /// <summary>
        /// Lists the activities that accept a plain-text send and starts the first whose class name
        /// contains "facebook", addressing it directly with NewTask and ResetTaskIfNeeded. If none
        /// matches, the wait dialog is closed and a message is posted to the UI thread.
        /// </summary>
        public static void CompartirFacebook(string Titulo, string Cuerpo)
        {
            ShowWait();
            ThreadPool.QueueUserWorkItem((state) =>
            {
                var mIntent = new Intent(Intent.ActionSend);
                mIntent.SetType("text/plain");
                mIntent.PutExtra(Intent.ExtraText, Cuerpo);
                foreach (var resolveInfo in NovaActivity.CurrentActivity.PackageManager.QueryIntentActivities(mIntent, 0))
                {
                    if (resolveInfo.ActivityInfo.Name.Contains("facebook"))
                    {
                        ActivityInfo activity = resolveInfo.ActivityInfo;
                        ComponentName name = new ComponentName(activity.ApplicationInfo.PackageName, activity.Name);
                        mIntent.AddCategory(Intent.CategoryLauncher);
                        mIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
                        mIntent.SetComponent(name);
                        NovaActivity.CurrentActivity.StartActivity(mIntent);
                        ShowWaitClose();
                        return;
                    }
                }
                ShowWaitClose();
                NovaActivity.CurrentActivity.RunOnUiThread(() => {
                    ShowMessage("Tienes que instalar la aplicacción de Facebook para Android", "Facebook");
                });
            });
        }

        /// <summary>
        /// Same flow as CompartirFacebook, except that the activity class name must equal the given
        /// name exactly.
        /// </summary>
        public static void CompartirTwitter(string Titulo, string Cuerpo)
        {
            ShowWait();
            ThreadPool.QueueUserWorkItem((state) =>
            {
                var mIntent = new Intent(Intent.ActionSend);
                mIntent.SetType("text/plain");
                mIntent.PutExtra(Intent.ExtraText, Cuerpo);
                foreach (var resolveInfo in NovaActivity.CurrentActivity.PackageManager.QueryIntentActivities(mIntent, 0))
                {
                    if ("com.twitter.android.PostActivity".Equals(resolveInfo.ActivityInfo.Name))
                    {
                        ActivityInfo activity = resolveInfo.ActivityInfo;
                        ComponentName name = new ComponentName(activity.ApplicationInfo.PackageName, activity.Name);
                        mIntent.AddCategory(Intent.CategoryLauncher);
                        mIntent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ResetTaskIfNeeded);
                        mIntent.SetComponent(name);
                        NovaActivity.CurrentActivity.StartActivity(mIntent);
                        ShowWaitClose();
                        return;
                    }
                }
                ShowWaitClose();
                NovaActivity.CurrentActivity.RunOnUiThread(() =>
                {
                    ShowMessage("Tienes que instalar la aplicacción de Twitter para Android", "Twitter");
                });
            });
        }

        /// <summary>
        /// Waits 500 ms on a thread pool thread and then runs TecladoVirtual on the UI thread, so
        /// the call returns at once and the keyboard changes later.
        /// </summary>
        public static void TecladoRetardado(bool Activado, Activity activity)
        {
            ThreadPool.QueueUserWorkItem((state) =>
            {
                Java.Lang.Thread.Sleep(500);
                NovaActivity.CurrentActivity.RunOnUiThread(() =>
                {
                    TecladoVirtual(Activado, activity);
                });
            });
        }

        public static void TecladoVirtual(bool Activado, Activity activity) { TecladoVirtual(Activado, activity, null); }
        /// <summary>
        /// To hide the keyboard, the given view's window token is used, otherwise the focused
        /// view's; with neither, nothing happens. To show it, a synthetic touch-up event is sent to
        /// the focused view. Only if that throws, for example when nothing has focus, is the
        /// keyboard toggled through the input manager.
        /// </summary>
        public static void TecladoVirtual(bool Activado, Activity activity, View input)
        {
            InputMethodManager inputManager = activity.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputManager != null)
            {
                if (!Activado)
                {
                    if (input != null)
                    {
                        inputManager.HideSoftInputFromWindow(input.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
                    }
                    else if (activity.CurrentFocus != null)
                    {
                        inputManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.None);
                    }
                }
                else
                {
                    try
                    {
                        activity.CurrentFocus.DispatchTouchEvent(MotionEvent.Obtain(1, 1, MotionEventActions.Up, 0, 0, MetaKeyStates.AltOn));
                    }
                    catch
                    {
                        inputManager.ToggleSoftInput(ShowFlags.Implicit, HideSoftInputFlags.None);
                    }
                }
            }
        }
        #endregion
    }
}
