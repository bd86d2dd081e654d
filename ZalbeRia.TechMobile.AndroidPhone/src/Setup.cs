/*
 * MvvmCross bootstrap for Android. CreateApp opens a SQLite database file in the documents folder
 * through the SQLCipher platform with a password, then registers that connection and the platform
 * services in the IoC container before returning the core App. CreateViewPresenter installs
 * MyPresenter. For navigation to the login or main-menu view models, MyPresenter adds ClearTask
 * and NewTask flags to the outgoing intent.
 */
using Android.Content;
using Android.Database.Sqlite;
using ZalbeRia.TechMobile.AndroidPhone.LongRunningTasks;
using ZalbeRia.TechMobile.AndroidPhone.Platform;
using ZalbeRia.TechMobile.Core;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services.Interfaces;
using ZalbeRia.TechMobile.Core.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using SQLite.Net;
using SQLite.Net.Platform.SQLCipher.XamarinAndroid;
using System;
using System.Collections.Generic;
using System.IO;

namespace ZalbeRia.TechMobile.AndroidPhone
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var path = Path.Combine(folder, "techMobile.sqlite");
            // A single connection is registered, so everything resolving SQLiteConnection after
            // this point shares it.
            Mvx.RegisterSingleton(typeof(SQLiteConnection), new SQLiteConnection(new SQLitePlatformAndroid("<database-password>"), path));
            // ConstructAndRegisterSingleton builds the instance immediately and resolves its
            // constructor dependencies from what is already registered.
            Mvx.ConstructAndRegisterSingleton<IUserInteraction, UserInteraction>();
            Mvx.ConstructAndRegisterSingleton<INavigation, Navigation>();
            Mvx.ConstructAndRegisterSingleton<ILocalNotifier, LocalNotifier>();
            // RegisterType, unlike the singletons, creates a new AndroidDevice on each resolve.
            Mvx.RegisterType<IDevice, AndroidDevice>();
            Mvx.ConstructAndRegisterSingleton<ILongRunningTaskService, LongRunningTaskService>();
            return new App("<app-id>");
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override IDictionary<string, string> ViewNamespaceAbbreviations
        {
            get
            {
                // Returns the base abbreviations unchanged.
                return base.ViewNamespaceAbbreviations;
            }
        }
        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            return new MyPresenter();
        }
    }

    /// <summary> 
    /// Устанавливать флаги ClearTask и NewTask при переходе к странице логина или главного меню.
    /// </summary>
    public class MyPresenter : MvxAndroidViewPresenter
    {
        /// <summary>
        /// The request overload sets this flag, and the intent overload consumes it during the same
        /// navigation. Resetting it after use limits the flags to that one intent.
        /// </summary>
        private bool _isNeedToClearBackStack;

        protected override void Show(Intent intent)
        {
            if (_isNeedToClearBackStack)
            {
                intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                _isNeedToClearBackStack = false;
            }

            base.Show(intent);
        }

        public override void Show(MvxViewModelRequest request)
        {
            // Every request overwrites the flag. A request for any other view model sets it to
            // false, so its intent gets no extra flags.
            _isNeedToClearBackStack = request.ViewModelType == typeof(LoginViewModel) || request.ViewModelType == typeof(MainMenuRootViewModel);
            base.Show(request);
        }
    }



}
