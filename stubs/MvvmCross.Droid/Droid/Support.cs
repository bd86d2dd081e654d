// Stand-in for MvvmCross.Droid.Support (AppCompat and fragment activities, fragments, dialog fragments), written from the app's calls.
using Android.OS;
using Android.Support.V4.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatActivity<TViewModel> : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView where TViewModel : class, IMvxViewModel
    {
        public MvxAppCompatActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public TViewModel ViewModel
        {
            get => DataContext as TViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        IMvxViewModel IMvxAndroidView.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxAndroidViewPresenter.LoadViewModel<TViewModel>(this, Intent);
        }

        public override void SetContentView(int layoutResID) => SetContentView(BindingContext.BindingInflate(layoutResID, null, false));

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.Fragging
{
    public class MvxFragmentActivity<TViewModel> : FragmentActivity, IMvxAndroidView where TViewModel : class, IMvxViewModel
    {
        public MvxFragmentActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, this);
        }

        public IMvxAndroidBindingContext BindingContext { get; set; }

        IMvxBindingContext IMvxBindingContextOwner.BindingContext
        {
            get => BindingContext;
            set => BindingContext = (IMvxAndroidBindingContext)value;
        }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public TViewModel ViewModel
        {
            get => DataContext as TViewModel;
            set
            {
                DataContext = value;
                OnViewModelSet();
            }
        }

        IMvxViewModel IMvxAndroidView.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxAndroidViewPresenter.LoadViewModel<TViewModel>(this, Intent);
        }

        public override void SetContentView(int layoutResID) => SetContentView(BindingContext.BindingInflate(layoutResID, null, false));

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }
    }
}

namespace MvvmCross.Droid.Support.V7.Fragging.Fragments
{
    /// <summary>A fragment whose ViewModel (set by its creator) is its binding context's DataContext.</summary>
    public class MvxFragment<TViewModel> : Fragment, IMvxBindingContextOwner where TViewModel : class, IMvxViewModel
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxAndroidBindingContext(null, null);

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public TViewModel ViewModel
        {
            get => DataContext as TViewModel;
            set => DataContext = value;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            BindingContext.ClearAllBindings();
        }
    }

    public class MvxDialogFragment : DialogFragment, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxAndroidBindingContext(null, null);

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set => DataContext = value;
        }

        public void EnsureBindingContextSet(Bundle savedInstanceState) => this.EnsureBindingContextIsSet(savedInstanceState);
    }

    public static class MvxFragmentExtensions
    {
        /// <summary>Points the fragment's binding context at its activity, whose inflater builds the fragment's views.</summary>
        public static void EnsureBindingContextIsSet<TFragment>(this TFragment fragment, Bundle savedInstanceState) where TFragment : Fragment, IMvxBindingContextOwner
        {
            var context = (MvxAndroidBindingContext)fragment.BindingContext;
            context.Context = fragment.Activity;
            context.LayoutInflaterHolder = new MvxSimpleLayoutInflaterHolder(fragment.Activity.LayoutInflater);
        }
    }
}
