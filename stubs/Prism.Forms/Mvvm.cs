// Stand-in for the Prism.Forms package: BindableBase for view models and the ViewModelLocator that wires them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, value, null, propertyName);
        }

        // Stores value, runs onChanged, then raises PropertyChanged; does nothing when the value is equal.
        protected virtual bool SetProperty<T>(ref T storage, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            onChanged?.Invoke();
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    public static class ViewModelLocator
    {
        static readonly ConcurrentDictionary<Type, Type> s_registered = new ConcurrentDictionary<Type, Type>();

        // Setting it to true on a view wires the view's view model, if one is registered or found by name.
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue == true && Application.Current is Prism.PrismApplicationBase application)
                PageNavigationService.WireViewModel(application.ContainerExtension, application, bindable, null);
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            s_registered[viewType] = viewModelType;
        }

        // The registered view model, else by name in the view's assembly: A.Views.X -> A.ViewModels.XViewModel,
        // then A.ViewModels.XPageViewModel.
        internal static Type GetViewModelType(Type viewType)
        {
            if (s_registered.TryGetValue(viewType, out var registered))
                return registered;
            var name = viewType.FullName?.Replace(".Views.", ".ViewModels.");
            if (name == null)
                return null;
            // Prism's naming convention adds only "Model" to a view name that ends in "View" and
            // "ViewModel" otherwise, and tries no second name. This stub always appends
            // "ViewModel" and then tries "PageViewModel", so a view named XView looks for
            // XViewViewModel, not XViewModel.
            return viewType.Assembly.GetType(name + "ViewModel") ?? viewType.Assembly.GetType(name + "PageViewModel");
        }
    }
}
