/*
 * Checks three start-up pieces: the dependency containers that the two bootstrappers publish
 * through ServiceLocator, the subscription status read from the FennoLin machine key, and the
 * crash reporter's log line. Each Bootstrapper.Run replaces the container that
 * ServiceLocator.Current hands out, so the first container is captured before the second run.
 */
using System;
using System.IO;
using Autofac;
using CommonServiceLocator;
using Services;
using Services.Definitions;
using Services.Interfaces;
using Services.Utils;
using Xunit;

namespace FennoLin.Tests
{
    public class ServiceStartTests
    {
        [Fact]
        public void EachServiceBootstrapperMakesOneSharedLogger()
        {
            new SydeFen.Bootstrapper().Run();
            var uninstallerContainer = ServiceLocator.Current.GetInstance<IContainer>();
            // Resolving ILog twice and getting the same object shows the logger is registered as
            // one instance per container.
            Assert.Same(uninstallerContainer.Resolve<ILog>(), uninstallerContainer.Resolve<ILog>());

            new DranoTo.Bootstrapper().Run();
            var smartScanContainer = ServiceLocator.Current.GetInstance<IContainer>();
            // The second run must build its own container rather than reuse the first;
            // Func<IFileScanner> is a factory, and it is invoked here to show a scanner can be
            // created.
            Assert.NotSame(uninstallerContainer, smartScanContainer);
            Assert.Same(smartScanContainer.Resolve<ILog>(), smartScanContainer.Resolve<ILog>());
            Assert.NotNull(smartScanContainer.Resolve<Func<IFileScanner>>()());
        }

        [Fact]
        public void WithoutStoredActivationCodeTheSubscriptionIsNotActivated()
        {
            // Passing false lets the delete succeed whether or not an earlier run stored a code.
            using (var key = TestEnvironment.Machine.CreateSubKey(@"SOFTWARE\FennoLin"))
                key.DeleteValue("ActivationCode", false);
            var subscription = new SubscriptionUtils();
            Assert.Equal(RegistrationResponseTypes.NOT_ACTIVATED, subscription.getRegistrationStatus());
            // An empty code checked with false must not count as activated, and COMPLETE must
            // share its value with Activated.
            Assert.NotEqual(RegistrationResponseTypes.Activated, subscription.getRegistrationStatus("", false));
            Assert.Equal(RegistrationResponseTypes.COMPLETE, RegistrationResponseTypes.Activated);
        }

        [Fact]
        public void CrashReportRecordsTheExceptionAndItsData()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crash-reports.log");
            // Deleting the log first means the Contains check sees only what this Report call
            // wrote; File.Delete does not throw when the file is absent.
            File.Delete(log);
            CrashReporter.Init("https://key@crash-reports.example/1");
            var ex = new InvalidOperationException("boom");
            ex.Data.Add("METHOD", "UninstallApps");
            CrashReporter.Report(ex);
            // Exception data entries follow the type and message in brackets, written as
            // KEY=value.
            Assert.Contains("System.InvalidOperationException: boom [METHOD=UninstallApps]", File.ReadAllText(log));
        }
    }
}
