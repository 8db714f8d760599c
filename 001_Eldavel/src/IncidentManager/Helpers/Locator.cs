/*
 * Exposes one property for each view model of this app, and each property resolves from the
 * container on every read through ServiceLocator.Current. Nothing is cached here. The container
 * must be in place before the XAML reads these properties, which App arranges by calling
 * BootStrap.Initialize ahead of InitializeComponent.
 */
using CommonServiceLocator;
using Eldavel.Mobile.Shared.Forms.ViewModels;
using IncidentManager.ViewModels;

namespace IncidentManager.Helpers
{
    /// <summary>
    /// The "Locator" resource the views bind to: each read resolves a new view model.
    /// </summary>
    public class Locator
    {
        /// <summary>
        /// Whether a read returns a fresh instance or a shared one depends only on how the type is
        /// registered in the container.
        /// </summary>
        public LoginPageViewModel LoginPageViewModel => ServiceLocator.Current.GetInstance<LoginPageViewModel>();
        public ForgotPasswordPageViewModel ForgotPasswordPageViewModel => ServiceLocator.Current.GetInstance<ForgotPasswordPageViewModel>();
        public MainMasterDetailPageViewModel MainMasterDetailPageViewModel => ServiceLocator.Current.GetInstance<MainMasterDetailPageViewModel>();
        public ReportsPageViewModel ReportsPageViewModel => ServiceLocator.Current.GetInstance<ReportsPageViewModel>();
        public AddIncidentPageViewModel AddIncidentPageViewModel => ServiceLocator.Current.GetInstance<AddIncidentPageViewModel>();
        public EmployeeClosedViewModel EmployeeClosedViewModel => ServiceLocator.Current.GetInstance<EmployeeClosedViewModel>();
        public EmployeeOpenedViewModel EmployeeOpenedViewModel => ServiceLocator.Current.GetInstance<EmployeeOpenedViewModel>();
        public NonEmployeeOpenedViewModel NonEmployeeOpenedViewModel => ServiceLocator.Current.GetInstance<NonEmployeeOpenedViewModel>();
        /// <summary>
        /// Adding a view model means adding a property here and registering its type, or else
        /// GetInstance cannot resolve it.
        /// </summary>
        public AddEmployeeViewModel AddEmployeeViewModel => ServiceLocator.Current.GetInstance<AddEmployeeViewModel>();
        public AddNonEmployeeViewModel AddNonEmployeeViewModel => ServiceLocator.Current.GetInstance<AddNonEmployeeViewModel>();
        public EmployeeListViewModel EmployeeListViewModel => ServiceLocator.Current.GetInstance<EmployeeListViewModel>();
        public LocationPageViewModel LocationPageViewModel => ServiceLocator.Current.GetInstance<LocationPageViewModel>();
        public AddBuildingInfoViewModel AddBuildingInfoViewModel => ServiceLocator.Current.GetInstance<AddBuildingInfoViewModel>();
        public PhotoDetailsPageViewModel PhotoDetailsPageViewModel => ServiceLocator.Current.GetInstance<PhotoDetailsPageViewModel>();
        public AddPhotoViewModel AddPhotoViewModel => ServiceLocator.Current.GetInstance<AddPhotoViewModel>();
        public PhotoViewPageViewModel PhotoViewPageViewModel => ServiceLocator.Current.GetInstance<PhotoViewPageViewModel>();
        /// <summary>
        /// Two bindings that read the same property each call GetInstance, so they share state only
        /// if the container hands back one instance.
        /// </summary>
        public WitnessPageViewModel WitnessPageViewModel => ServiceLocator.Current.GetInstance<WitnessPageViewModel>();
        public WitnessOpenedViewModel WitnessOpenedViewModel => ServiceLocator.Current.GetInstance<WitnessOpenedViewModel>();
        public AddWitnessViewModel AddWitnessViewModel => ServiceLocator.Current.GetInstance<AddWitnessViewModel>();
        public PreviewPageViewModel PreviewPageViewModel => ServiceLocator.Current.GetInstance<PreviewPageViewModel>();
        public SyncViewModel SyncViewModel => ServiceLocator.Current.GetInstance<SyncViewModel>();
        /// <summary>
        /// The last two serve the shared AlertPopup and SignaturePopup pages, which take their data
        /// through these view models.
        /// </summary>
        public AlertPopupViewModel AlertPopupViewModel => ServiceLocator.Current.GetInstance<AlertPopupViewModel>();
        public SignaturePopupViewModel SignaturePopupViewModel => ServiceLocator.Current.GetInstance<SignaturePopupViewModel>();
    }
}
