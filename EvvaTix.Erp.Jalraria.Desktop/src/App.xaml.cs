/*
 * Runs the desktop client's startup as one async sequence: it checks and applies the provisioning
 * file, validates or activates the license, offers an update, then reopens the setup wizard until
 * the tracking database and the ERP connection verify. After login it builds the service
 * container, picking the ERP connector from stored settings, and shows the main window. An
 * invisible owner window parents every startup dialog and serves as MainWindow under explicit
 * shutdown, so closing a dialog never ends the process. Unhandled dispatcher and app-domain
 * exceptions show an error dialog that can email a report to support.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using EvvaTix.Erp.Jalraria.Application.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Data;
using EvvaTix.Erp.Jalraria.Desktop.Licensing;
using EvvaTix.Erp.Jalraria.Desktop.Security;
using EvvaTix.Erp.Jalraria.Desktop.Services;
using EvvaTix.Erp.Jalraria.Domain.Erp;
using EvvaTix.Erp.Jalraria.Integrations.Abstractions;
using EvvaTix.Erp.Jalraria.Integrations.Logo;
using EvvaTix.Erp.Jalraria.Integrations.LogoBulutErp;
using EvvaTix.Erp.Jalraria.Integrations.LogoJHROnPremise;
using EvvaTix.Erp.Jalraria.Integrations.LogoJHR;
using EvvaTix.Erp.Jalraria.Integrations.Dia;
using EvvaTix.Erp.Jalraria.Integrations.Netsis;
using EvvaTix.Erp.Jalraria.Infrastructure.Persistence;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Licensing;
using Syncfusion.SfSkinManager;
using Velopack;

namespace EvvaTix.Erp.Jalraria.Desktop;

public partial class App : System.Windows.Application
{
    /// <summary>
    /// Hidden window that owns every startup dialog; OnDispatcherUnhandledException also compares
    /// it with MainWindow to tell whether startup is still running, and OnExit closes it.
    /// </summary>
    private ApplicationOwnerWindow? _ownerWindow;

    /// <summary>
    /// Assigned only after login succeeds, so it is still null for anything that runs earlier in
    /// OnStartup.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Because this is async void, an exception thrown after an await is raised on the dispatcher
    /// and reaches OnDispatcherUnhandledException instead of being lost.
    /// </summary>
    protected override async void OnStartup(StartupEventArgs e)
    {
        // Runs Velopack's install/update hooks and sets the locator UpdateManager needs below.
        VelopackApp.Build().Run();
        base.OnStartup(e);

        // With explicit mode the process ends only through a Shutdown call, which is why every
        // early exit below calls Shutdown before returning.
        ShutdownMode = ShutdownMode.OnExplicitShutdown;
        DispatcherUnhandledException += OnDispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += OnDomainUnhandledException;

        SyncfusionLicenseProvider.RegisterLicense(
            "YOUR-SYNCFUSION-LICENSE-KEY");
        // Set before the first window below is created.
        SfSkinManager.ApplyThemeAsDefaultStyle = true;

        // Shown before any dialog so each dialog can take it as Owner.
        _ownerWindow = new ApplicationOwnerWindow();
        MainWindow = _ownerWindow;
        _ownerWindow.Show();

        if (!ProvisioningSettingsService.Exists())
        {
            MessageBox.Show(
                $"Uygulama kurulum dosyası bulunamadı.\n\nBeklenen konum:\n{AppPaths.ProvisioningFile}\n\nLütfen yetkili kurulum paketi ile yeniden yükleyin.",
                "Geçersiz Kurulum", MessageBoxButton.OK, MessageBoxImage.Error);
            // Exit code 1 marks a broken installation; a user cancelling later exits with the
            // default code 0.
            Shutdown(1);
            return;
        }

        var settingsStore = new ApplicationSettingsStore();
        try
        {
            // The same settings instance is read, updated from the provisioning file and written
            // back, so every later Read in this method sees the provisioned values; a failure in
            // any of the three steps aborts startup.
            var provisioningSettings = settingsStore.Read();
            ProvisioningSettingsService.ApplyToSettings(provisioningSettings);
            settingsStore.Write(provisioningSettings);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                $"Provisioning dosyası okunamadı:\n\n{ex.Message}\n\nLütfen yetkili kurulum paketi ile yeniden yükleyin.",
                "Geçersiz Kurulum", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown(1);
            return;
        }

        var licenseService = new LocalClientLicenseService();
        // A license that allows use can still carry a past expiry date, which the else branch
        // handles.
        var licenseStatus = licenseService.Validate();
        if (!licenseStatus.AllowsUse)
        {
            var activated = new ActivationWizardWindow
            {
                Owner = _ownerWindow
            }.ShowDialog();

            // The wizard must report success and a fresh Validate must also pass; either failing
            // ends the app.
            if (activated != true || !licenseService.Validate().AllowsUse)
            {
                Shutdown();
                return;
            }
        }
        else
        {
            // Süre sonu kontrolü
            if (licenseStatus.ExpiresAt.HasValue && licenseStatus.ExpiresAt.Value < DateTimeOffset.UtcNow)
            {
                var expiry = licenseStatus.ExpiresAt.Value.ToString("dd.MM.yyyy");
                MessageBox.Show(
                    $"Lisansınızın geçerlilik süresi dolmuştur ({expiry}).\n\nKullanmaya devam etmek için yeniden aktivasyon gereklidir.",
                    "Lisans Süresi Doldu", MessageBoxButton.OK, MessageBoxImage.Warning);
                var renewed = new ActivationWizardWindow { Owner = _ownerWindow }.ShowDialog();
                if (renewed != true || !licenseService.Validate().AllowsUse) { Shutdown(); return; }
            }
            else if (licenseStatus.ExpiresAt.HasValue && licenseStatus.ExpiresAt.Value < DateTime.UtcNow.AddDays(14))
            {
                // The int cast truncates, so an expiry 9.8 days away shows as 9 days.
                var daysLeft = (int)(licenseStatus.ExpiresAt.Value - DateTimeOffset.UtcNow).TotalDays;
                var expiry  = licenseStatus.ExpiresAt.Value.ToString("dd.MM.yyyy");
                MessageBox.Show(
                    $"Lisansınızın geçerlilik süresi {daysLeft} gün içinde dolacak ({expiry}).\n\nLütfen yenileme talebinde bulunun.",
                    "Lisans Uyarısı", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        // Covers the update check, which awaits the network.
        var splash = new SplashWindow { Owner = _ownerWindow };
        splash.Show();

        // Velopack update check
        try
        {
            // Any failure in the check, download or apply is swallowed by the empty catch, so
            // startup goes on without updating.
            var mgr = new UpdateManager("https://update.atalyacloud.example/deb/releases");
            var updateInfo = await mgr.CheckForUpdatesAsync();
            if (updateInfo is not null)
            {
                // Closed so the question is not hidden behind it; a closed WPF window cannot be
                // shown again, hence a new splash afterwards in both branches.
                splash.Close();
                var result = System.Windows.MessageBox.Show(
                    $"Yeni sürüm mevcut: {updateInfo.TargetFullRelease.Version}\n\nŞimdi güncellensin mi? (Uygulama yeniden başlayacak)",
                    "Güncelleme Mevcut", MessageBoxButton.YesNo, MessageBoxImage.Information, MessageBoxResult.Yes);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    splash = new SplashWindow { Owner = _ownerWindow };
                    splash.Show();
                    await mgr.DownloadUpdatesAsync(updateInfo);
                    // Restarts into the new version; the return keeps the rest of startup from
                    // running meanwhile.
                    mgr.ApplyUpdatesAndRestart(updateInfo);
                    return;
                }
                else
                {
                    splash = new SplashWindow { Owner = _ownerWindow };
                    splash.Show();
                }
            }
        }
        catch
        {
            // Güncelleme kontrolü hata verirse sessizce devam et
        }

        // İlk kurulum — veritabanı yapılandırılmamışsa setup sihirbazını aç.
        if (!settingsStore.Read().IsConfigured)
        {
            // First run: settings are not yet marked configured, so the wizard must finish before
            // any connection is tried.
            splash.Close();

            var setupWindow = new SetupWizardWindow { Owner = _ownerWindow };
            var setupResult = setupWindow.ShowDialog();
            if (setupResult != true)
            {
                Shutdown();
                return;
            }

            splash = new SplashWindow { Owner = _ownerWindow };
            splash.Show();
        }

        // Veritabanı bağlantısı doğrulanana kadar kurulum sihirbazını tekrar aç
        while (true)
        {
            // Settings are re-read on each pass because the wizard in the catch may have changed
            // them; the loop ends only when every check passes or the user gives up.
            try
            {
                var provisionedSettings = settingsStore.Read();

                // Runs in every ERP mode; any exception from it or from the ERP checks below lands
                // in the catch.
                await KestakipDatabaseProvisioner.EnsureAsync(
                    KestakipDatabaseProvisioner.BuildConnectionString(
                        provisionedSettings.ServerName,
                        provisionedSettings.KestakipPort,
                        provisionedSettings.KestakipDatabaseName,
                        provisionedSettings.SqlUserName,
                        provisionedSettings.SqlPassword,
                        provisionedSettings.UseIntegratedSecurity,
                        provisionedSettings.TrustServerCertificate,
                        provisionedSettings.Encrypt,
                        provisionedSettings.KestakipProvider),
                    provisionedSettings.KestakipDatabaseName,
                    provisionedSettings.KestakipProvider);

                // Web service mode only checks that a Base URL is present; no connection to it is
                // attempted here. Only Sql mode is actually connected to.
                if (provisionedSettings.ErpConnectionMode == ErpConnectionMode.WebService &&
                    string.IsNullOrWhiteSpace(provisionedSettings.WebServiceErp.BaseUrl))
                {
                    throw new InvalidOperationException("Web servis ERP için Base URL zorunludur.");
                }

                // Only Sql mode opens a connection to the ERP database before login.
                if (provisionedSettings.ErpConnectionMode == ErpConnectionMode.Sql)
                {
                    await KestakipDatabaseProvisioner.VerifyConnectionAsync(
                        KestakipDatabaseProvisioner.BuildErpConnectionString(
                            provisionedSettings.SqlErp.ServerName,
                            provisionedSettings.SqlErp.Port,
                            provisionedSettings.SqlErp.DatabaseName,
                            provisionedSettings.SqlErp.UserName,
                            provisionedSettings.SqlErp.Password,
                            provisionedSettings.SqlErp.UseIntegratedSecurity,
                            provisionedSettings.SqlErp.TrustServerCertificate,
                            provisionedSettings.SqlErp.Encrypt));
                }

                break; // Bağlantı başarılı
            }
            catch (Exception ex)
            {
                // Closed before the message box so the error is not covered.
                splash.Close();

                var retry = MessageBox.Show(
                    $"Veritabanı bağlantısı kurulamadı:\n\n{ex.Message}\n\nBağlantı ayarlarını düzenlemek ister misiniz?\n(Hayır seçerseniz uygulama kapanır)",
                    "Bağlantı Hatası",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Error,
                    MessageBoxResult.Yes);

                // Answering No ends the app with code 1.
                if (retry != MessageBoxResult.Yes)
                {
                    Shutdown(1);
                    return;
                }

                // A completed wizard sends control back to the top of the loop to retry with the
                // new settings; cancelling exits with code 1.
                var setupWindow = new SetupWizardWindow { Owner = _ownerWindow };
                var setupResult = setupWindow.ShowDialog();
                if (setupResult != true)
                {
                    Shutdown(1);
                    return;
                }

                splash = new SplashWindow { Owner = _ownerWindow };
                splash.Show();
            }
        }

        // The loop only exits through break, so this splash is always the one opened last.
        splash.Close();

        var loginWindow = new LoginWindow { Owner = _ownerWindow };
        var loginResult = loginWindow.ShowDialog();
        // A cancelled login exits with code 0.
        if (loginResult != true)
        {
            Shutdown();
            return;
        }

        // DI kaydı login sonrası yapılır — bu noktada Kestakip tabloları garanti var
        Services = BuildServiceProvider(settingsStore);

        // MainWindow acilirken de splash goster
        var splashMain = new SplashWindow { Owner = _ownerWindow };
        splashMain.Show();

        // MainWindow is transient, so this resolution constructs it with the singletons registered
        // in BuildServiceProvider.
        var mainWindow = Services.GetRequiredService<MainWindow>();
        // From here closing the main window ends the app, and the dispatcher handler no longer
        // treats errors as startup failures.
        MainWindow = mainWindow;
        ShutdownMode = ShutdownMode.OnMainWindowClose;
        mainWindow.Show();

        // MainWindow geldi, splash'i kapat
        splashMain.Close();
    }

    /// <summary>
    /// Reads the settings once more and fixes the ERP connector for the container's lifetime; later
    /// edits to the settings file do not reach the registered instance.
    /// </summary>
    private static IServiceProvider BuildServiceProvider(ApplicationSettingsStore settingsStore)
    {
        var services = new ServiceCollection();

        var settings = settingsStore.Read();

        services.AddSingleton(settingsStore);

        // The source names from the settings page; blank ones are the ERP type's defaults.
        var sources = settings.GetErpSourceNames();

        // Netsis, Logo and LogoJHROnPremise get a SQL connection string built from the SqlErp
        // fields; LogoBulutErp, LogoJHR and Dia get the WebServiceErp credentials; any other value
        // falls back to Netsis over SQL.
        IErpConnector connector = settings.ErpType switch
        {
            ErpType.Netsis => new NetsisErpConnector(
                KestakipDatabaseProvisioner.BuildErpConnectionString(settings.SqlErp.ServerName, settings.SqlErp.Port,
                    settings.SqlErp.DatabaseName, settings.SqlErp.UserName, settings.SqlErp.Password,
                    settings.SqlErp.UseIntegratedSecurity, settings.SqlErp.TrustServerCertificate, settings.SqlErp.Encrypt),
                sources),
            ErpType.Logo => new LogoErpConnector(
                KestakipDatabaseProvisioner.BuildErpConnectionString(settings.SqlErp.ServerName, settings.SqlErp.Port,
                    settings.SqlErp.DatabaseName, settings.SqlErp.UserName, settings.SqlErp.Password,
                    settings.SqlErp.UseIntegratedSecurity, settings.SqlErp.TrustServerCertificate, settings.SqlErp.Encrypt),
                sources),
            ErpType.LogoJHROnPremise => new LogoJHROnPremiseErpConnector(
                KestakipDatabaseProvisioner.BuildErpConnectionString(settings.SqlErp.ServerName, settings.SqlErp.Port,
                    settings.SqlErp.DatabaseName, settings.SqlErp.UserName, settings.SqlErp.Password,
                    settings.SqlErp.UseIntegratedSecurity, settings.SqlErp.TrustServerCertificate, settings.SqlErp.Encrypt),
                sources),
            ErpType.LogoBulutErp => new LogoBulutErpConnector(
                settings.WebServiceErp.BaseUrl,
                settings.WebServiceErp.CompanyCode,
                settings.WebServiceErp.UserName,
                settings.WebServiceErp.Password,
                settings.WebServiceErp.ApiKey,
                settings.WebServiceErp.ApiSecret,
                sources),
            ErpType.LogoJHR => new LogoJHRConnector(
                settings.WebServiceErp.BaseUrl,
                settings.WebServiceErp.CompanyCode,
                settings.WebServiceErp.UserName,
                settings.WebServiceErp.Password,
                settings.WebServiceErp.ApiKey,
                settings.WebServiceErp.ApiSecret,
                sources),
            ErpType.Dia => new DiaErpConnector(
                settings.WebServiceErp.BaseUrl,
                settings.WebServiceErp.CompanyCode,
                settings.WebServiceErp.UserName,
                settings.WebServiceErp.Password,
                settings.WebServiceErp.ApiKey,
                settings.WebServiceErp.ApiSecret,
                sources),
            _ => new NetsisErpConnector(
                KestakipDatabaseProvisioner.BuildErpConnectionString(settings.SqlErp.ServerName, settings.SqlErp.Port,
                    settings.SqlErp.DatabaseName, settings.SqlErp.UserName, settings.SqlErp.Password,
                    settings.SqlErp.UseIntegratedSecurity, settings.SqlErp.TrustServerCertificate, settings.SqlErp.Encrypt),
                sources),
        };

        // Registered under IErpConnector, the declared type of the variable, so consumers must ask
        // for the interface.
        services.AddSingleton(connector);
        services.AddSingleton<KestakipDataService>();
        services.AddSingleton<AccrualService>();
        services.AddTransient<MainWindow>();

        return services.BuildServiceProvider();
    }

    private async void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        // Marking the exception handled keeps the dispatcher and the app running. Before the main
        // window is shown the error has stopped startup, and with explicit shutdown nothing else
        // would end the process, so it ends once the report dialog is done.
        e.Handled = true;
        // Read before the await; it is true only until OnStartup makes the real main window
        // MainWindow.
        var startupFailed = MainWindow == _ownerWindow;
        await HandleUnhandledExceptionAsync(e.Exception);
        if (startupFailed) Shutdown(1);
    }

    private void OnDomainUnhandledException(object sender, System.UnhandledExceptionEventArgs e)
    {
        // The task is not awaited; this event gives no way to mark the exception handled.
        if (e.ExceptionObject is Exception ex)
            _ = HandleUnhandledExceptionAsync(ex);
    }

    /// <summary>
    /// With no readable settings, or when CanSend refuses, the dialog offers only OK and no report
    /// is sent.
    /// </summary>
    private static async Task HandleUnhandledExceptionAsync(Exception ex)
    {
        var settings = TryReadSettings();
        var canSend  = settings is not null && SupportEmailService.CanSend(settings);

        var result = MessageBox.Show(
            canSend
                ? $"Beklenmeyen bir hata oluştu:\n\n{ex.Message}\n\nHata raporu destek ekibine gönderilsin mi?"
                : $"Beklenmeyen bir hata oluştu:\n\n{ex.Message}",
            "Uygulama Hatası",
            canSend ? MessageBoxButton.YesNo : MessageBoxButton.OK,
            MessageBoxImage.Error);

        if (canSend && result == MessageBoxResult.Yes)
        {
            try
            {
                // The null-forgiving operator holds because canSend is false whenever settings is
                // null.
                await SupportEmailService.SendErrorReportAsync(settings!, ex);
                MessageBox.Show("Hata raporu destek ekibine gönderildi.", "Rapor Gönderildi",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                // Any failure while sending is reported here rather than thrown again from inside
                // an exception handler.
                MessageBox.Show("Hata raporu gönderilemedi. Lütfen destek ekibiyle iletişime geçin.",
                    "Gönderim Hatası", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }

    private static ApplicationSettings? TryReadSettings()
    {
        // Uses its own store so it works even when the failure happened before OnStartup created
        // one; any read error yields null.
        try { return new ApplicationSettingsStore().Read(); }
        catch { return null; }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        // Closed explicitly, since under explicit shutdown nothing else closes the hidden window.
        _ownerWindow?.Close();
        _ownerWindow = null;
        base.OnExit(e);
    }
}
