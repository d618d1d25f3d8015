/*
 * Entry activity for the launcher and for links with the nova and novasn schemes. It resets the
 * web-service base, registers a handler for unhandled Android exceptions, starts FormMain and
 * keeps the launching intent's data URI in a static field. NoHistory keeps it off the back stack.
 * The handler writes the message, source, stack trace and each inner exception to the Android log,
 * then passes the exception to FormMain's nucleus for its own error logging.
 */
namespace NovaSmartPhone.Android {
  using System;
  using System.Diagnostics;
  using System.Threading;
  using global::Android.App;
  using global::Android.Content;
  using global::Android.Content.PM;
  using global::Android.OS;
  using global::Android.Views;
  using global::Android.Widget;
  using global::Android.Graphics;
  using global::Android.Runtime;
  using global::Android.Util;
  using Thread = System.Threading.Thread;

  [Activity(MainLauncher = true, Theme = "@style/Theme.Splash", NoHistory = true, Label = "Nova SmartPhone")]
  [IntentFilter(new[] { global::Android.Content.Intent.ActionView }, Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable }, DataScheme = "nova")]
  [IntentFilter(new[] { global::Android.Content.Intent.ActionView }, Categories = new[] { global::Android.Content.Intent.CategoryDefault, global::Android.Content.Intent.CategoryBrowsable }, DataScheme = "novasn")]
  public class SplashActivity : Activity {

    public static global::Android.Net.Uri DataArranque;
    protected override void OnCreate(Bundle bundle) {
      NucleoNovaSmartPhone.BaseWS.ReiniciaBase();

      // Removing before adding leaves a single subscription even when OnCreate runs more than
      // once.
      AndroidEnvironment.UnhandledExceptionRaiser -= AndroidEnvironment_UnhandledExceptionRaiser;
      AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
      base.OnCreate(bundle);
      StartActivity(typeof(FormMain));
      // Intent.Data is null when there is no URI, such as a plain launcher start.
      DataArranque = this.Intent.Data;
    }
    public static void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e) {

      LogExcepcion(e.Exception);

      FormMain.CurrentNucleoNova.LogErrores(e.Exception);
    }
    private static void LogExcepcion(Exception e) {
        Log.Error("NovaSmartPhone", "Message: " + e.Message);
        Log.Error("NovaSmartPhone", "Source: " + e.Source);
        Log.Error("NovaSmartPhone", "StackTrace: " + e.StackTrace);
        if (e.InnerException != null) {
          Log.Error("NovaSmartPhone", "-----InnerException");
          // Recurses once per nested exception, so the log lists the whole chain, outermost first.
          LogExcepcion(e.InnerException);
      }
    }
    public void CurrentDomain_UnhandledException(object sender, System.UnhandledExceptionEventArgs e) {

    }
  }
}
