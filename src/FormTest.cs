/*
 * Shows a loaded test one question at a time, lets the user choose answers, runs an elapsed-time
 * clock and ends in a summary screen. OnCreate reads the selector type, mode, send flag and id
 * from the intent extras, builds the static CurrentTest and starts its data load. When the load
 * event fires, UiThreadDatosCargados sizes the visited flags and draws the first question. Every
 * move of the horizontal scroller goes through DesplazadorScroll_PosicionChange, which wraps the
 * position, marks it visited, rebuilds the question views and may prefetch the next photo.
 * Finishing switches the test to review mode, stops the clock and opens the summary, whose result
 * either jumps to a question or closes the activity.
 */
namespace NovaSmartPhone.Android {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Text;
  using System.Threading;
  using global::Android.App;
  using global::Android.Content;
  using global::Android.Content.PM;
  using global::Android.OS;
  using global::Android.Views;
  using global::Android.Widget;
  using global::Android.Runtime;
  using NucleoNovaSmartPhone;
  using global::Android.Text;
  using NovaSmartPhone.Android.Controls;

  [Activity(Label = "Nova SmartPhone", NoHistory = false, ScreenOrientation = ScreenOrientation.Portrait)]
  public class FormTest : NovaActivity {
    /// <summary>
    /// Static, so the test is reachable by type name from outside this instance; each OnCreate
    /// replaces it with a new one.
    /// </summary>
    public static NucleoNovaSmartPhone.Test CurrentTest;

    /// <summary>
    /// Built with only a callback, so it never ticks until Change is called in OnResume or
    /// UiThreadDatosCargados. Ticks run on a pool thread, which is why TimerReloj_Tick posts its
    /// view updates with RunOnUiThread.
    /// </summary>
    private System.Threading.Timer TimerReloj;
    private TextView Tiempo;
    private TextView Pregunta;
    private TextView Titulo;
    private ObservableScrollView horizontalScrollViewPrincipal;
    private ScrollView ScrollViewPregunta;

    private DesplazadorScroll mDesplazadorScroll;

    private Button BtnAyudaPregunta;
    private Button BtnResumen;
    private Button BtnFinalizar;
    private Button BtnAyuda;

    private List<BotonRespuesta> TodosBotones = new List<BotonRespuesta>();

    private LinearLayout LinearLayoutPregunta;

    /// <summary>
    /// One flag per question, allocated once data is loaded, set when a question is shown and
    /// handed to TestFinalizado.
    /// </summary>
    private bool[] PreguntasVisitadas;

    /// <summary>
    /// Counts ticks, one per second. OnPause and OnResume only stop and restart the timer, so the
    /// clock carries on from the value it had.
    /// </summary>
    private int SegTranscurridos = 0;

    protected override void OnCreate(Bundle bundle) {
      Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
      base.OnCreate(bundle);

      LiberarRecursos();
      SetContentView(Resource.Layout.FormTest);
      AddReciclar();

      Comun.ShowWait();

      FormMain.CurrentNucleoNova.CfgValoresTamanoImagen(PxToRl(117), PxToRl(160), PxToRl(200));
      FormMain.CurrentNucleoNova.CfgValoresTamanoTexto(PxToRl(146), PxToRl(173), PxToRl(200));

      RelativeLayout relativeLayoutFondo = FindViewById<RelativeLayout>(Resource.Id.RelativeLayout_adview);
      RedimensionLayout(relativeLayoutFondo);

      // No due time or period is given, so the clock stays idle here.
      TimerReloj = new System.Threading.Timer(new TimerCallback(TimerReloj_Tick));
      Tiempo = FindViewById<TextView>(Resource.Id.TextViewTiempo);

      ScrollViewPregunta = FindViewById<ScrollView>(Resource.Id.scrollView1);
      horizontalScrollViewPrincipal = FindViewById<ObservableScrollView>(Resource.Id.horizontalScroll);

      Pregunta = FindViewById<TextView>(Resource.Id.TextViewPregunta);
      Titulo = FindViewById<TextView>(Resource.Id.textViewTitulo);
      LinearLayoutPregunta = FindViewById<LinearLayout>(Resource.Id.LinearLayoutPregunta);

      mDesplazadorScroll = new DesplazadorScroll(this, horizontalScrollViewPrincipal);
      mDesplazadorScroll.PosicionChange += DesplazadorScroll_PosicionChange;
      // The question area, each photo and each answer button are all passed to TouchView.
      mDesplazadorScroll.TouchView(ScrollViewPregunta);

      BtnAyudaPregunta = FindViewById<Button>(Resource.Id.BtnAyudaPregunta);
      BtnResumen = FindViewById<Button>(Resource.Id.BtnResumen);
      BtnFinalizar = FindViewById<Button>(Resource.Id.BtnFinalizar);
      BtnAyuda = FindViewById<Button>(Resource.Id.BtnAyuda);

      BtnAyuda.Click += (e, s) => {
        Comun.ShowMessage("Podrás navegar entre las preguntas arrastrando lateralmente, con el botón \"resumen\" verás el estado de respuestas de todo el test y podrás ir directamente a la pregunta que quieras.\n\nCuando termines de contestar presiona en \"finalizar\" y obtendrás el resultado.\n\nEn el modo ayuda dispones de \"ayuda de pregunta\", con textos de referencia, en la mayoría de preguntas", "hacer test");
      };
      BtnResumen.Click += BtnResumen_Click;
      BtnFinalizar.Click += BtnFinalizar_Click;
      BtnAyudaPregunta.Click += BtnAyudaPregunta_Click;

      // TipoSelector and ModoTest arrive as ints and are cast back to their enums. Intent.Extras
      // must be present, and the "Id" extra must parse as a Guid or the constructor below throws.
      NucleoNovaSmartPhone.TipoSelector TipoTest = (NucleoNovaSmartPhone.TipoSelector)Intent.Extras.GetInt("TipoSelector");
      CurrentTest = new NucleoNovaSmartPhone.Test(FormMain.CurrentNucleoNova, TipoTest);
      CurrentTest.GeneraExcepcion = false;

      CurrentTest.ModoTest = (ModoTest)Intent.Extras.GetInt("ModoTest");
      CurrentTest.DesactivaEnvio = Intent.Extras.GetBoolean("DesactivaEnvio");

      // Read falls back to true, and Write stores false, so each mode's hint shows only the first
      // time.
      if ((CurrentTest.ModoTest == ModoTest.Ayuda) && NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("AyudaPrineraVezModoAyuda", true)) {
        NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Write("AyudaPrineraVezModoAyuda", false);
        Comun.ShowMessage("Cada vez que contestes a una pregunta se te mostrará la respuesta correcta, también tendrás preguntas con ayuda disponible.\n\nEs la mejor opción para ir adquiriendo conocimientos.\n\nRecuerda que podrás navegar entre las preguntas arrastrando lateralmente", "test en modo ayuda");
      }

      if ((CurrentTest.ModoTest == ModoTest.Examen) && NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Read("AyudaPrineraVezModoExamen", true)) {
        NucleoNovaSmartPhone.NucleoNova.NucleoStorage.Write("AyudaPrineraVezModoExamen", false);
        Comun.ShowMessage("Podrás cambiar la respuesta tantas veces como quieras, pero no sabrás la respuesta correcta hasta que finalices el test.\n\nVas a  realizar el test de la misma forma en que tendrás que enfrentarte al examen oficial.\n\nRecuerda que podrás navegar entre las pregunta arrastrando lateralmente", "test en modo examen");
      }

      CurrentTest.Id = new Guid(Intent.Extras.GetString("Id"));

      // The handler is attached only when the test reports none assigned, and it is removed again
      // in OnDestroy.
      if (!CurrentTest.DatosCargados_Asignado) {
        CurrentTest.DatosCargados += new EventHandler(DatosCargados);
      }

      // Loading starts only after the handler is attached, so the completion event cannot be
      // missed.
      CurrentTest.CargaDatos();
    }

    protected override void OnResume() {
      base.OnResume();
      // The clock restarts only when questions exist and the test is not in review. After
      // finishing, ModoTest is Repaso, so it stays stopped. If Preguntas is still empty,
      // UiThreadDatosCargados starts the clock instead.
      if (CurrentTest.Preguntas.Count > 0 && CurrentTest.ModoTest != ModoTest.Repaso) {
        TimerReloj.Change(TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
      }
    }

    protected override void OnDestroy() {
      CurrentTest.DatosCargados -= DatosCargados;
      base.OnDestroy();
    }

    private void BtnAyudaPregunta_Click(object sender, EventArgs e) {
      Intent Frm = new Intent(this, typeof(FormAyuda));
      Frm.PutExtra("Posicion", mDesplazadorScroll.Posicion);
      StartActivity(Frm);
    }
    private void BtnResumen_Click(object sender, EventArgs e) {
      Intent Frm = new Intent(this, typeof(FormResumen));
      Frm.PutExtra("Resumen", true);
      // The summary layout id doubles as the request code that OnActivityResult matches.
      StartActivityForResult(Frm, Resource.Layout.FormResumen);
    }
    private void BtnFinalizar_Click(object sender, EventArgs e) {
      if (!CurrentTest.Finalizado) {
        // An unfinished test asks for confirmation and shows the number of unanswered questions.
        // IrFinalizar runs only on the affirmative choice.
        Comun.ShowPregunta(String.Format(
          "Aún quedan {0} preguntas sin contestar.\n¿Seguro que deseas dar por finalizado el test?",
          CurrentTest.NoContestadas), "¿Finalizar test?",
          new EventHandler(IrFinalizar), null);
      }
      else {
        IrFinalizar(null, null);
      }
    }
    private void IrFinalizar(object sender, EventArgs e) {

      // If nothing was answered, the activity closes without scoring.
      if (CurrentTest.AlgoContestado) {
        // This guard keeps a second finish from overwriting the time or rerunning TestFinalizado.
        // Switching to Repaso also keeps OnResume from restarting the clock.
        if (CurrentTest.ModoTest != ModoTest.Repaso) {
          // The time is stored as the displayed "mm:ss" text.
          CurrentTest.TiempoEmpleado = Tiempo.Text;
          CurrentTest.ModoTest = ModoTest.Repaso;
          TimerReloj.Change(Timeout.Infinite, Timeout.Infinite);
          CurrentTest.TestFinalizado(PreguntasVisitadas);
        }

        // Redraws the current question so its buttons are rebuilt from Estado after the mode
        // change.
        DesplazadorScroll_PosicionChange(null, null);

        Intent Frm = new Intent(this, typeof(FormResumen));
        Frm.PutExtra("Resumen", false);
        StartActivityForResult(Frm, Resource.Layout.FormResumen);

      }
      else {
        this.Finish();
      }
    }
    public override bool OnKeyDown(Keycode keyCode, KeyEvent evento) {
      // Back behaves like the finish button, and returning true consumes the key so the activity
      // is not simply popped.
      if (keyCode == Keycode.Back) {
        BtnFinalizar_Click(null, null);
        return true;
      }
      else {
        return base.OnKeyDown(keyCode, evento);
      }
    }
    protected override void OnPause() {
      base.OnPause();
      TimerReloj.Change(Timeout.Infinite, Timeout.Infinite);
    }

    protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
      base.OnActivityResult(requestCode, resultCode, data);

      switch (requestCode) {
        case Resource.Layout.FormResumen:
          if (resultCode == Result.Ok) {
            // On an Ok result, a summary that did not finish jumps to the returned position (0 if
            // absent) and redraws. Otherwise the activity closes. Results that are not Ok are
            // ignored.
            if (!data.GetBooleanExtra("Finalizado", false)) {
              this.mDesplazadorScroll.Posicion = data.GetIntExtra("Posicion", 0);
              DesplazadorScroll_PosicionChange(null, null);
            }
            else {
              this.Finish();
            }
          }
          break;
      }
    }

    private void DatosCargados(object sender, EventArgs e) {
      // The load event can arrive off the UI thread, so the view work is posted to it.
      this.RunOnUiThread(() => UiThreadDatosCargados());
    }
    private void UiThreadDatosCargados() {

      // When this returns false, nothing below runs: no question is drawn, the wait indicator is
      // not closed here and the clock is not started.
      if (TratamientoExcepcionComunicaciones(CurrentTest)) {
        PreguntasVisitadas = new bool[CurrentTest.Preguntas.Count];

        Titulo.Text = CurrentTest.Nombre;

        Pregunta.Tag = 1;

        // Esta llamada es necesaria por la notificacion de la Png que no se realiza en el desplazador
        DesplazadorScroll_PosicionChange(null, null);
        // Recentres the horizontal scroller at DesplazMed after the first question is drawn.
        horizontalScrollViewPrincipal.SmoothScrollTo(mDesplazadorScroll.DesplazMed, 0);

        EstadoBotonAyuda();

        Comun.ShowWaitClose();

        // The first tick comes after 100 ms and then one each second. That first tick also
        // recentres the scroller.
        TimerReloj.Change(TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(1));
      }
    }


    public void DesplazadorScroll_PosicionChange(object sender, EventArgs e) {

      // Wraps around in both directions. For example, with 30 questions, position 30 becomes 0 and
      // -1 becomes 29.
      if (mDesplazadorScroll.Posicion > CurrentTest.Preguntas.Count - 1) {
        mDesplazadorScroll.Posicion = 0;
      }
      else if (mDesplazadorScroll.Posicion < 0) {
        mDesplazadorScroll.Posicion = CurrentTest.Preguntas.Count - 1;
      }

      // The label is one-based, while Posicion is zero-based.
      Pregunta.Text = "pregunta " + (mDesplazadorScroll.Posicion + 1);

      PreguntasVisitadas[mDesplazadorScroll.Posicion] = true;

      RellenaPregunta(CurrentTest.Preguntas[mDesplazadorScroll.Posicion], mDesplazadorScroll.Posicion);

      // When online and not on the last question, the next question's photo is requested early if
      // it has no FotoData yet. The URL combines the server base and that photo's Guid.
      if ((FormMain.CurrentNucleoNova.OnLine)
          && (mDesplazadorScroll.Posicion < CurrentTest.Preguntas.Count - 1)
          && (CurrentTest.Preguntas[mDesplazadorScroll.Posicion + 1].FotoData == null)) {

        CacheWeb Cache = new CacheWeb();
        string RutaFoto = NucleoNovaSmartPhone.BaseWS.UrlServer + "/Foto.aspx?Id=" + CurrentTest.Preguntas[mDesplazadorScroll.Posicion + 1].Foto.ToString();
        Cache.Carga(RutaFoto);

      }

      EstadoBotonAyuda();
    }
    /// <summary>
    /// Clears the layout and rebuilds it: the photo or a blank spacer, the question text, then one
    /// horizontal row per answer holding a numbered button and the answer text.
    /// </summary>
    private void RellenaPregunta(NucleoNovaSmartPhone.Pregunta MyPregunta, int Posicion) {

      // Limpieza antes de añadir
      ImagenWeb LastImg = LinearLayoutPregunta.FindViewById(Resource.Id.imagePregunta) as ImagenWeb;
      // The previous photo, found by its imagePregunta id, gets Reciclar before all views are
      // dropped.
      if (LastImg != null) {
        LastImg.Reciclar();
      }
      LinearLayoutPregunta.RemoveAllViews();


      // Proceso de rellenado
      if (MyPregunta.Foto != Guid.Empty) {
        ImageView MyImage = AnadirIU.Imagen(MyPregunta, Posicion);
        MyImage.Click += new EventHandler(MyImage_Click);
        LinearLayoutPregunta.AddView(MyImage);

        mDesplazadorScroll.TouchView(MyImage);

      }
      else
        LinearLayoutPregunta.AddView(AnadirIU.Texto(" "));

      TextView MyTextView = AnadirIU.Texto(MyPregunta.TextoPregunta, true, false);
      LinearLayoutPregunta.AddView(MyTextView);

      // Num is incremented before use, so answers are numbered from 1. These are the same numbers
      // Estado and nRespuesta use.
      int Num = 0;

      foreach (Respuesta oRespuesta in MyPregunta.Respuestas) {
        Num++;

        LinearLayout LinearLayoutRespuesta = new LinearLayout(NovaActivity.CurrentActivity);
        LinearLayoutRespuesta.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
        LinearLayoutRespuesta.Orientation = Orientation.Horizontal;

        BotonRespuesta Btn = AnadirIU.Boton(MyPregunta.Test.Preguntas.Count - 1, Num, MyPregunta.Estado(Num), PxToRl(45));
        Btn.Pregunta = MyPregunta;
        Btn.Click += new EventHandler(Boton_Click);
        // Each button is kept in the question's Botones so Boton_Click can restyle all of its
        // siblings.
        MyPregunta.Botones.Add(Btn);
        LinearLayoutRespuesta.AddView(Btn);

        TextView TxR = AnadirIU.Texto(oRespuesta.Texto);
        LinearLayoutRespuesta.AddView(TxR);

        LinearLayoutPregunta.AddView(LinearLayoutRespuesta);

        mDesplazadorScroll.TouchView(Btn);

      }
    }
    private void Boton_Click(object sender, EventArgs e) {
      BotonRespuesta MyBoton = ((BotonRespuesta)sender);

      // Tapping a locked question, or the answer already chosen, advances to the next question
      // instead of changing the answer.
      if (MyBoton.Pregunta.Bloqueado || (MyBoton.Pregunta.Respondio == MyBoton.nRespuesta)) {
        mDesplazadorScroll.ProximaPregunta();
      }
      else {

        // Records the choice, then restyles every button from Estado, so the earlier choice's look
        // is replaced as well.
        MyBoton.Pregunta.Respondio = MyBoton.nRespuesta;

        for (int Num = 0; Num < MyBoton.Pregunta.Botones.Count; Num++) {
          BotonRespuesta Btn = (BotonRespuesta)MyBoton.Pregunta.Botones[Num];
          AnadirIU.CambiaBoton(ref Btn, MyBoton.Pregunta.Estado(Btn.nRespuesta));
        }
      }
    }
    private void MyImage_Click(object sender, EventArgs e) {
      ImageView MyImage = (ImageView)sender;

      Intent Frm = new Intent(this, typeof(FormImagen));
      // Tag must hold a boxed int, or this cast throws.
      Frm.PutExtra("Posicion", (int)MyImage.Tag);

      StartActivity(Frm);
    }


    private void TimerReloj_Tick(object state) {
      // SegTranscurridos is still 0 only on the first tick after a load or resume from zero.
      if (SegTranscurridos == 0) {
        this.RunOnUiThread(() => {
          horizontalScrollViewPrincipal.SmoothScrollTo(mDesplazadorScroll.DesplazMed, 0);
        });
      }

      SegTranscurridos++;
      // For example, 125 seconds gives Min 2 and Seg 5, shown as "02:05". From 100 minutes on, the
      // minutes take three digits.
      int Min = SegTranscurridos / 60;
      int Seg = SegTranscurridos - (Min * 60);

      string MinSeg = Min.ToString().PadLeft(2, '0') + ":" + Seg.ToString().PadLeft(2, '0');

      // The text is built on the timer thread and assigned on the UI thread.
      this.RunOnUiThread(() => {
        Tiempo.Text = MinSeg;
      });
    }


    private void EstadoBotonAyuda() {
      // The bound check keeps the index inside Preguntas.
      if (mDesplazadorScroll.Posicion < CurrentTest.Preguntas.Count) {
        BtnAyudaPregunta.Enabled = CurrentTest.Preguntas[mDesplazadorScroll.Posicion].TieneAyuda;
      }
    }
  }
}
