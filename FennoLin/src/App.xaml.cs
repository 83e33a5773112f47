using System.Linq;
using System.Windows;
using Autofac;
using CommonServiceLocator;
using Services;
using Services.Definitions;
using FennoLin.ViewModels;
using FennoLin.ViewModels.AppUpdate;
using FennoLin.Views;
using FennoLin.Views.AppUpdate;

namespace FennoLin
{
    /// <summary>
    /// Starts the container and shows the shell; the free version also shows its upgrade popup, and
    /// a start with --autoshred (the scheduled drive shred) runs the saved drive shred.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Bootstrapper().Run();
            var shell = ServiceLocator.Current.GetInstance<IContainer>().Resolve<ShellViewModel>();
            var window = new ShellView { DataContext = shell };
            MainWindow = window;
            window.Show();

            shell.AdvancedTools.SendSystemReport.ShowActivationRequest.Raised += (s, request) =>
                new Window { Title = request.Context.Title, Content = new ActivationPopupView { DataContext = request.Context }, SizeToContent = SizeToContent.WidthAndHeight, Owner = window }.ShowDialog();

            if (new SubscriptionUtils().getRegistrationStatus("", false) != RegistrationResponseTypes.COMPLETE)
                new AppUpdateFreeVersionPopupView(new AppUpdateFreeVersionPopupViewModel()).Show();

            if (e.Args.Contains("--autoshred"))
            {
                var driveShredder = shell.AdvancedTools.DriveShredder;
                driveShredder.IsAutoShred = true;
                driveShredder.AutoShredCommand.Execute();
            }
        }
    }
}
