/*
 * Base activity for the screens, holding shared screen metrics, layout scaling, image replacement,
 * bitmap cleanup and navigation helpers. Screen values are measured once into static fields and
 * reused until an activity stops. RedimensionLayout walks a layout through ColeccionControles,
 * applies images with ImagenPerson and rescales sizes by ScreenModificadorV and
 * ScreenModificadorH. Bitmaps handed to AddReciclar are recycled in OnDestroy, after which both
 * runtimes are asked to collect. CurrentActivity and LastActivity are updated in the constructor
 * and OnResume, and LanzaEnOtroHilo uses CurrentActivity to get back onto the UI thread.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Lang;
using NucleoNovaSmartPhone;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Thread = System.Threading.Thread;
using Uri = Android.Net.Uri;
using NovaSmartPhone.Android.Controls;



namespace NovaSmartPhone.Android
{
    public class NovaActivity : Activity
    {
        /// <summary>
        /// Bitmaps registered through AddReciclar, recycled in OnDestroy.
        /// </summary>
        List<Bitmap> Bmps;
        /// <summary>
        /// Image views whose drawable bitmap is recycled in OnDestroy.
        /// </summary>
        List<ImageView> BmpsDrawable;

        /// <summary>
        /// Set in the constructor and again in OnResume, so it names the activity most recently
        /// created or resumed.
        /// </summary>
        public static NovaActivity CurrentActivity;
        /// <summary>
        /// ShowWaitPendiente asks OnResume to show the wait indicator once the screen is in front.
        /// </summary>
        public static NovaActivity LastActivity; public bool ShowWaitPendiente;
        public NovaActivity()
        {
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;

            Bmps = new List<Bitmap>();
            BmpsDrawable = new List<ImageView>();

            // Both fields are static, so the newest instance overwrites them for all screens.
            // LastActivity only moves when a different activity takes over.
            if (this != CurrentActivity) LastActivity = CurrentActivity;
            CurrentActivity = this;
        }

        protected override void OnStop()
        {
            // Clearing the shared flag makes the next metric read measure the display again.
            CargadosValoresPantalla = false;
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
            if (Bmps != null)
            {
                foreach (Bitmap bmp in Bmps)
                {
                    // Bitmaps already recycled are skipped, and errors from Recycle are swallowed
                    // so one failure does not stop the rest.
                    if (bmp != null && !bmp.IsRecycled)
                    {
                        try
                        {
                            bmp.Recycle();
                        }
                        catch
                        {
                        }
                    }
                }
                Bmps.Clear();
            }

            if (BmpsDrawable != null)
            {
                foreach (ImageView Img in BmpsDrawable)
                {
                    // The cast assumes each registered view's drawable is a BitmapDrawable.
                    if (Img != null && !((BitmapDrawable)Img.Drawable).Bitmap.IsRecycled)
                    {
                        try
                        {
                            ((BitmapDrawable)Img.Drawable).Bitmap.Recycle();
                        }
                        catch
                        {
                        }
                    }
                }
                BmpsDrawable.Clear();
            }


            // An exception from the base cleanup is ignored so LiberarRecursos still runs.
            try
            {
                base.OnDestroy();
            }
            catch { }
            LiberarRecursos();
        }
        public void AddReciclar(Bitmap Bmp)
        {
            if (Bmp != null)
                Bmps.Add(Bmp);
        }
        /// <summary>
        /// Drawables that are not BitmapDrawable are ignored; only the underlying Bitmap is
        /// tracked.
        /// </summary>
        public void AddReciclar(Drawable Drw)
        {
            var bitmapDrawable = Drw as BitmapDrawable;
            if (bitmapDrawable != null)
                AddReciclar(bitmapDrawable.Bitmap);
        }
        public void AddReciclar(ImageView Img)
        {
            if (Img != null)
                BmpsDrawable.Add(Img);
        }

        /// <summary>
        /// Takes nothing and does nothing. The screens call it right after SetContentView.
        /// </summary>
        public void AddReciclar()
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (this != CurrentActivity) LastActivity = CurrentActivity;
            CurrentActivity = this;
            // A wait request made while the screen was not in front is shown now and cleared, so
            // it appears only once.
            if (ShowWaitPendiente)
            {
                ShowWaitPendiente = false;
                Comun.ShowWait();

            }
        }

        public void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
        }



        /// <summary>
        /// Shared by all activities and filled by CargaValoresPantalla.
        /// </summary>
        private static int _DensityDpi;
        private static int _ScreenWidth;
        private static int _ScreenHeight;
        private static float _ScreenModificadorV;
        private static float _ScreenModificadorH;
        private static bool CargadosValoresPantalla;

        public int DensityDpi
        {
            get
            {
                CargaValoresPantalla();
                return _DensityDpi;
            }
        }
        public int ScreenWidth
        {
            get
            {
                CargaValoresPantalla();
                return _ScreenWidth;
            }
        }
        public int ScreenHeight
        {
            get
            {
                CargaValoresPantalla();
                return _ScreenHeight;
            }
        }
        public float ScreenModificadorV
        {
            get
            {
                CargaValoresPantalla();
                return _ScreenModificadorV;
            }
        }
        public float ScreenModificadorH
        {
            get
            {
                CargaValoresPantalla();
                return _ScreenModificadorH;
            }
        }
        /// <summary>
        /// Measures once, dividing the display size by the font scale, and compares the result with
        /// a 480x800 reference at 240 dpi. For example, portrait 1080x1920 at 480 dpi with font
        /// scale 1 gives V = 1920/800 × 240/480 = 1.2 and H = 1080/480 × 240/480 = 1.125.
        /// </summary>
        private void CargaValoresPantalla()
        {
            if (CargadosValoresPantalla)
                return;
            float fontScale = Resources.Configuration.FontScale;
            // Set before the properties below are read. They call back into this method and would
            // otherwise recurse without end.
            CargadosValoresPantalla = true;
            Display display = WindowManager.DefaultDisplay;
            Point size = new Point();
            display.GetSize(size);
            DisplayMetrics displayMetrics = new DisplayMetrics();
            display.GetMetrics(displayMetrics);
            _DensityDpi = (int)displayMetrics.DensityDpi;
            _ScreenHeight = Comun.ToInt(size.Y / fontScale, 0);
            _ScreenWidth = Comun.ToInt(size.X / fontScale, 0);

            // In landscape the reference sides swap, so height is compared with 480 and width with
            // 800.
            if (size.Y > size.X)
            {
                _ScreenModificadorV = (ScreenHeight / 800f) * (240f / DensityDpi);
                _ScreenModificadorH = (ScreenWidth / 480f) * (240f / DensityDpi);
            }
            else
            {
                _ScreenModificadorV = (ScreenHeight / 480f) * (240f / DensityDpi);
                _ScreenModificadorH = (ScreenWidth / 800f) * (240f / DensityDpi);
            }
        }



        /// <summary>
        /// Collects every descendant depth first. A group's children are added before the group
        /// itself, and the root passed in is not included.
        /// </summary>
        protected void ColeccionControles(ViewGroup mViewGroup, ref List<global::Android.Views.View> Controles)
        {
            for (int i = 0; i < mViewGroup.ChildCount; i++)
            {
                global::Android.Views.View mView = mViewGroup.GetChildAt(i);
                if (mView is ViewGroup)
                {
                    ColeccionControles((ViewGroup)mView, ref Controles);
                }
                Controles.Add(mView);
            }
        }

        /// <summary>
        /// Vertical scale, used for heights, top and bottom spacing, and text sizes.
        /// </summary>
        public int SpToRl(int Valor)
        {
            return Comun.ToInt((Valor * ScreenModificadorV), 0);
        }
        public float SpToRl(float Valor)
        {
            return (Valor * ScreenModificadorV);
        }

        /// <summary>
        /// Horizontal scale, used for widths and left and right spacing.
        /// </summary>
        public int SpToRlH(int Valor)
        {
            return Comun.ToInt((Valor * ScreenModificadorH), 0);
        }
        public float SpToRlH(float Valor)
        {
            return Valor * ScreenModificadorH;
        }



        /// <summary>
        /// Converts the value to scaled pixels with PxToSp, then applies the vertical modifier;
        /// PxToRlH does the same with the horizontal one.
        /// </summary>
        public float PxToRl(float Entrada)
        {
            return SpToRl(PxToSp(Entrada));
        }
        public int PxToRl(int Entrada)
        {
            return Comun.ToInt(PxToRl((float)Entrada), 0);
        }

        public float PxToRlH(float Entrada)
        {
            return SpToRlH(PxToSp(Entrada));
        }
        public int PxToRlH(int Entrada)
        {
            return Comun.ToInt(PxToRlH((float)Entrada), 0);
        }



        public float PxToSp(float Entrada)
        {
            // ApplyDimension with Dip multiplies by Density, and the ratio swaps that for
            // ScaledDensity, so the result is Entrada × ScaledDensity. With ScaledDensity 3.3, an
            // input of 10 gives 33.
            return TypedValue.ApplyDimension(ComplexUnitType.Dip, Entrada, Resources.DisplayMetrics) * (Resources.DisplayMetrics.ScaledDensity / Resources.DisplayMetrics.Density);
        }
        public int PxToSp(int Entrada)
        {
            return Comun.ToInt(PxToSp((float)Entrada), 0);
        }

        protected void ImagenPerson(ViewGroup MainLayout)
        {
            // An empty VerPerson turns off all image replacement.
            if (FormMain.CurrentNucleoNova.VerPerson.Length == 0)
                return;

            List<global::Android.Views.View> Controles = new List<global::Android.Views.View>();
            ColeccionControles(MainLayout, ref Controles);

            ImagenPerson(MainLayout, Controles);
        }
        protected void ImagenPerson(ViewGroup MainLayout, List<global::Android.Views.View> Controles)
        {
            if (FormMain.CurrentNucleoNova.VerPerson.Length == 0)
                return;

            ImagenPerson((global::Android.Views.View)MainLayout);
            foreach (global::Android.Views.View mView in Controles)
            {
                ImagenPerson(mView);
            }
        }
        /// <summary>
        /// Tag holds a storage file name. When the file exists, its bitmap replaces the image of an
        /// ImageView or, for other views, an existing background. Views without a background are
        /// left unchanged.
        /// </summary>
        protected void ImagenPerson(global::Android.Views.View mView)
        {
            if (FormMain.CurrentNucleoNova.VerPerson.Length == 0)
                return;

            if (mView.Tag != null && mView.Tag.ToString() != string.Empty)
            {
                string TagCorregido = mView.Tag.ToString();
                if (NucleoNova.NucleoStorage.FileExists(TagCorregido))
                {
                    using (System.IO.Stream str = NucleoNova.NucleoStorage.ReadStream(TagCorregido))
                    {
                        Bitmap mBitmap = BitmapFactory.DecodeStream(str);
                        ImageView mImageView = mView as ImageView;
                        if (mImageView != null)
                        {
                            mImageView.SetImageBitmap(mBitmap);
                            // Registered so that OnDestroy recycles it.
                            AddReciclar(mBitmap);
                        }
                        else
                        {
                            if (mView.Background != null)
                            {
                                BitmapDrawable d = new BitmapDrawable(mBitmap);
                                mView.SetBackgroundDrawable(d);
                                AddReciclar(d);
                            }
                        }
                    }

                }
            }
        }


        protected void RedimensionLayout(ViewGroup MainLayout)
        {
            List<global::Android.Views.View> Controles = new List<global::Android.Views.View>();
            ColeccionControles(MainLayout, ref Controles);

            // Images are swapped before the early return, so replacement happens even when no
            // scaling is needed.
            ImagenPerson(MainLayout, Controles);

            // A vertical modifier of exactly 1 skips all scaling, even if the horizontal one
            // differs.
            if (ScreenModificadorV == 1)
                return;
            foreach (var control in Controles)
            {
                // Left and right padding use the horizontal scale and top and bottom use the
                // vertical one. With H = 1.125, a left padding of 16 becomes 18.
                control.SetPadding(SpToRlH(control.PaddingLeft), SpToRl(control.PaddingTop), SpToRlH(control.PaddingRight), SpToRl(control.PaddingBottom));



                // Only fixed sizes are scaled. Zero and the negative match-parent and wrap-content
                // constants are kept as they are.
                if (control.LayoutParameters.Width > 0)
                    control.LayoutParameters.Width = SpToRlH(control.LayoutParameters.Width);
                if (control.LayoutParameters.Height > 0)
                    control.LayoutParameters.Height = SpToRl(control.LayoutParameters.Height);

                // Margins follow the same split: top and bottom vertical, left and right
                // horizontal.
                if (control.LayoutParameters is ViewGroup.MarginLayoutParams)
                {
                    ViewGroup.MarginLayoutParams mrg = (ViewGroup.MarginLayoutParams)control.LayoutParameters;
                    mrg.BottomMargin = SpToRl(mrg.BottomMargin);
                    mrg.TopMargin = SpToRl(mrg.TopMargin);
                    mrg.LeftMargin = SpToRlH(mrg.LeftMargin);
                    mrg.RightMargin = SpToRlH(mrg.RightMargin);
                    mrg.Dispose();
                }
                if (control is TextView)
                {
                    TextView textControl = (TextView)control;
                    // TextSize is already in pixels, so it is scaled and set back in Px units.
                    textControl.SetTextSize(ComplexUnitType.Px, SpToRl(textControl.TextSize));
                    textControl.Dispose();
                }
                else if (control is RadioButton)
                {
                    RadioButton radioControl = (RadioButton)control;
                    radioControl.SetTextSize(ComplexUnitType.Px, SpToRl(radioControl.TextSize));
                    radioControl.Dispose();
                }
                else if (control is CheckBox)
                {
                    CheckBox checkControl = (CheckBox)control;
                    checkControl.SetTextSize(ComplexUnitType.Px, SpToRl(checkControl.TextSize));
                    checkControl.Dispose();
                }
            }
        }

        /// <summary>
        /// Picks the next screen in this order. The first level goes to FormSelector at the second
        /// level. A selector with a sub-selector goes to FormSubSelector unless SubLanzador is set.
        /// One with help and exam buttons goes to FormBotonesSelector. Anything else starts the
        /// test in its own ModoTest.
        /// </summary>
        public void LanzadorSelector(Selector CurrentSelector, Guid Id, bool SubLanzador = false)
        {

            if (CurrentSelector.TipoSelector == TipoSelector.PrimerNivel)
            {
                var form = new Intent(this, typeof(FormSelector));
                form.PutExtra("TipoSelector", (int)TipoSelector.SegundoNivel);
                form.PutExtra("Id", Id.ToString());
                StartActivity(form);
                return;
            }
            else if (CurrentSelector.TieneSubSelector && !SubLanzador)
            {
                var form = new Intent(this, typeof(FormSubSelector));
                form.PutExtra("TipoSelector", (int)CurrentSelector.ProximoTipoSelector);
                form.PutExtra("Id", Id.ToString());
                StartActivity(form);
                return;
            }
            else if (CurrentSelector.TieneBotonExamenAyuda)
            {
                var form = new Intent(this, typeof(FormBotonesSelector));
                form.PutExtra("TipoSelector", (int)CurrentSelector.TipoSelector);
                form.PutExtra("Id", Id.ToString());
                StartActivity(form);
                return;
            }

            LanzadorTest(CurrentSelector, Id, CurrentSelector.ModoTest);
        }
        /// <summary>
        /// Id is sent as a string, and ModoTest and TipoSelector as ints. DesactivaEnvio is true
        /// only for review mode.
        /// </summary>
        public void LanzadorTest(Selector CurrentSelector, Guid Id, ModoTest ModoTest)
        {
            var form = new Intent(this, typeof(FormTest));
            form.PutExtra("TipoSelector", (int)CurrentSelector.TipoSelector);
            form.PutExtra("Id", Id.ToString());
            form.PutExtra("ModoTest", (int)ModoTest);
            form.PutExtra("DesactivaEnvio", ModoTest == ModoTest.Revision);

            StartActivity(form);
        }

        /// <summary>
        /// Returns true when the last call had no error. A communication error asks whether to
        /// retry, with CargaDatos retrying and CierraAplicacion ending the process, and returns
        /// false. Any other error is rethrown.
        /// </summary>
        protected bool TratamientoExcepcionComunicaciones(NucleoNovaSmartPhone.BaseWS mBase)
        {
            if (mBase.LastEx == null)
                return true;

            if (NucleoNovaSmartPhone.Comun.EsErrorComunicaciones(mBase.LastEx))
            {
                Comun.ShowPregunta("No hay conexión con el servidor.\nSolo se puede trabajar sin conexión si previamente se descargaron tests en modo offline\n¿Quieres reintentar la conexión?", "Conexión", new EventHandler(CargaDatos), new EventHandler(CierraAplicacion), mBase);
            }
            else
            {
                throw mBase.LastEx;
            }

            return false;
        }
        /// <summary>
        /// Casts its sender to BaseWS, so it only works when raised with that object as the sender.
        /// </summary>
        void CargaDatos(object Sender, EventArgs e)
        {
            ((NucleoNovaSmartPhone.BaseWS)Sender).CargaDatos();
        }

        protected void CierraAplicacion(object Sender, EventArgs e)
        {
            // Kills the current process outright; no further activity callbacks are awaited.
            global::Android.OS.Process.KillProcess(global::Android.OS.Process.MyPid());
        }
        protected void ReinicioAplicacion(object Sender, EventArgs e)
        {
            restart(1000);
        }
        /// <summary>
        /// Schedules SplashActivity delay milliseconds ahead on the elapsed-realtime clock, then
        /// kills the process so the app starts again from the splash screen.
        /// </summary>
        public void restart(int delay)
        {
            Intent intentSplash = new Intent(this, typeof(SplashActivity));
            PendingIntent intent = PendingIntent.GetActivity(this, 0, intentSplash, 0);
            AlarmManager manager = (AlarmManager)GetSystemService(AlarmService);
            manager.Set(AlarmType.ElapsedRealtime, global::Android.OS.SystemClock.ElapsedRealtime() + delay, intent);
            CierraAplicacion(null, null);
        }

        /// <summary>
        /// Asks both the Java and the .NET runtime to collect, ignoring any failure.
        /// </summary>
        protected void LiberarRecursos()
        {
            try
            {
                global::Java.Lang.Runtime.GetRuntime().Gc();
            }
            catch
            {
            }
            try
            {
                GC.Collect();
            }
            catch
            {
            }
        }



        //------------------------------------- Thread Running -------------------------------------
        public static void LanzaEnOtroHilo(EventHandler mEventHandler)
        {
            LanzaEnOtroHilo(TimeSpan.FromMilliseconds(100), true, mEventHandler);
        }
        public static void LanzaEnOtroHilo(int MilSeg, EventHandler mEventHandler)
        {
            LanzaEnOtroHilo(TimeSpan.FromMilliseconds(MilSeg), true, mEventHandler);
        }
        public static void LanzaEnOtroHilo(int MilSeg, bool EnUi, EventHandler mEventHandler)
        {
            LanzaEnOtroHilo(TimeSpan.FromMilliseconds(MilSeg), EnUi, mEventHandler);
        }
        /// <summary>
        /// Runs the handler once after Retraso, passing null sender and arguments. A zero period
        /// makes the timer fire once, and the callback disposes it first; the null check covers a
        /// callback that fires before the assignment. With EnUi the handler is posted to
        /// CurrentActivity's UI thread, so an activity must exist by then.
        /// </summary>
        public static void LanzaEnOtroHilo(TimeSpan Retraso, bool EnUi, EventHandler mEventHandler)
        {
            System.Threading.Timer Temporizador = null;
            if (EnUi)
                Temporizador = new System.Threading.Timer(e => { Temporizador?.Dispose(); CurrentActivity.RunOnUiThread(() => mEventHandler(null, null)); }, null, Retraso, TimeSpan.Zero);
            else
                Temporizador = new System.Threading.Timer(e => { Temporizador?.Dispose(); mEventHandler(null, null); }, null, Retraso, TimeSpan.Zero);
        }

    }
}
