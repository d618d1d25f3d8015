/*
 * Implements INucleoStorage on Android: typed key/value settings go to the app's default shared
 * preferences, and named files go to isolated storage. Each Write commits before returning, and
 * each Read returns Defecto when the key is absent. Reading a key with a type other than the one
 * it was written with throws. The stream methods return an open stream that the caller owns and
 * must dispose.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using NucleoNovaSmartPhone;
using System.IO;
using System.IO.IsolatedStorage;

namespace NovaSmartPhone.Android
{
    public class AndroidStorage : INucleoStorage
    {
        private ISharedPreferences preferenceManager;
        
        public AndroidStorage()
        {
            // The application context is used, so NovaActivity.CurrentActivity must be set only
            // when the storage is constructed.
            preferenceManager = PreferenceManager.GetDefaultSharedPreferences(NovaActivity.CurrentActivity.ApplicationContext);
        }

        /// <summary>
        /// Each write opens its own editor and commits synchronously, so the value is stored before
        /// the method returns.
        /// </summary>
        public void Write(string Clave, int Valor)
        {
           ISharedPreferencesEditor PreferenceEditor = preferenceManager.Edit();
           PreferenceEditor.PutInt(Clave, Valor);
           PreferenceEditor.Commit();
        }

        public int Read(string Clave, int Defecto)
        {
          return preferenceManager.GetInt(Clave, Defecto);
        }

        public void Write(string Clave, string Valor)
        {
            ISharedPreferencesEditor PreferenceEditor = preferenceManager.Edit();
            PreferenceEditor.PutString(Clave, Valor);
            PreferenceEditor.Commit();
        }

        public string Read(string Clave, string Defecto)
        {
            return preferenceManager.GetString(Clave, Defecto);
        }

        public void Write(string Clave, bool Valor)
        {
            ISharedPreferencesEditor PreferenceEditor = preferenceManager.Edit();
            PreferenceEditor.PutBoolean(Clave, Valor);
            PreferenceEditor.Commit();
        }

        public bool Read(string Clave, bool Defecto)
        {
            return preferenceManager.GetBoolean(Clave, Defecto);
        }

        /// <summary>
        /// Any existing file is deleted first and the stream starts empty.
        /// </summary>
        public Stream WriteStream(string Fichero)
        {
            DeleteFile(Fichero);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return new IsolatedStorageFileStream(Fichero, FileMode.Create, store);
            }
        }

        /// <summary>
        /// FileMode.Open makes a missing file throw FileNotFoundException, so callers check
        /// FileExists first.
        /// </summary>
        public Stream ReadStream(string Fichero)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                return new IsolatedStorageFileStream(Fichero, FileMode.Open, store);
            }
        }

        public bool FileExists(string Fichero)
        {
            bool Resultado = false;
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                Resultado = store.FileExists(Fichero);
            }
            return Resultado;
        }

        /// <summary>
        /// Returns whether the file existed: true means it was deleted, false means nothing was
        /// done.
        /// </summary>
        public bool DeleteFile(string Fichero)
        {
            bool Resultado = FileExists(Fichero);
            if (Resultado)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.DeleteFile(Fichero);
                }
            }
            return Resultado;
        }
    }
}
