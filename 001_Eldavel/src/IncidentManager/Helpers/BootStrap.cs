/*
 * Sets up dependency injection for the app's view models. Each view model type is registered with
 * an Autofac container under its own concrete type, and the container is then built. The container
 * is exposed through the common service locator so that code can resolve view models via
 * ServiceLocator, which means Initialize must run before any such resolution.
 */
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using CommonServiceLocator;
using IncidentManager.ViewModels;

namespace IncidentManager.Helpers
{
    public class BootStrap
    {
        public static void Initialize()
        {
            // No lifetime is given, so Autofac treats each registration as
            // instance-per-dependency, and every resolve of a view model below yields a new
            // instance.
            var builder = new ContainerBuilder();
            builder.RegisterType<AddIncidentPageViewModel>().AsSelf();
            builder.RegisterType<AddEmployeeViewModel>().AsSelf();
            builder.RegisterType<AddNonEmployeeViewModel>().AsSelf();
            builder.RegisterType<EmployeeClosedViewModel>().AsSelf();
            builder.RegisterType<EmployeeOpenedViewModel>().AsSelf();
            builder.RegisterType<NonEmployeeOpenedViewModel>().AsSelf();
            builder.RegisterType<LoginPageViewModel>().AsSelf();
            builder.RegisterType<ForgotPasswordPageViewModel>().AsSelf();
            builder.RegisterType<MainMasterDetailPageViewModel>().AsSelf();
            builder.RegisterType<LocationPageViewModel>().AsSelf();
            builder.RegisterType<PhotoDetailsPageViewModel>().AsSelf();
            builder.RegisterType<AddPhotoViewModel>().AsSelf();
            builder.RegisterType<PhotoViewPageViewModel>().AsSelf();
            builder.RegisterType<AddWitnessViewModel>().AsSelf();
            builder.RegisterType<WitnessOpenedViewModel>().AsSelf();
            builder.RegisterType<WitnessPageViewModel>().AsSelf();
            builder.RegisterType<AddBuildingInfoViewModel>().AsSelf();
            builder.RegisterType<ReportsPageViewModel>().AsSelf();
            builder.RegisterType<SyncViewModel>().AsSelf();
            builder.RegisterType<AlertPopupViewModel>().AsSelf();
            builder.RegisterType<SignaturePopupViewModel>().AsSelf();
            builder.RegisterType<PreviewPageViewModel>().AsSelf();
            builder.RegisterType<EmployeeListViewModel>().AsSelf();
            var container = builder.Build();
            var csl = new AutofacServiceLocator(container);
            // The provider returns the same locator every time; calling Initialize again builds a
            // fresh container and replaces it.
            ServiceLocator.SetLocatorProvider(() => csl);
        }
    }
}
