/*
 * Checks that every service added by the core registration can be built from a container: the core
 * is registered on top of logging, each service type it added is resolved inside a scope, all
 * failures are gathered into one list, and the test then checks the db folder and the named API
 * client's base address.
 */
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Tests.Support;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace FenvaLin.Player.Tests;

public class CoreRegistrationTests
{
    [Fact]
    public void Every_service_AddPlayerCore_registers_resolves()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fenvalin-core-di-" + Guid.NewGuid().ToString("N"));
        try
        {
            var config = TestEnvironment.CoreSettings(dir);

            var services = new ServiceCollection();
            services.AddLogging();
            // Counting the descriptors first lets the Skip below keep only what the core
            // registration added, not the logging services.
            var before = services.Count;
            services.AddPlayerCore(config);
            // Open generic registrations are dropped because they cannot be resolved as they
            // stand.
            var core = services.Skip(before).Where(d => !d.ServiceType.IsGenericTypeDefinition).ToList();

            // What the head adds for the core's factories: the audio engine and the sound devices.
            services.TryAddSingleton<IAudioEngine, LoggingAudioEngine>();
            services.TryAddSingleton<ISoundDeviceService, BassSoundDeviceService>();

            // The provider and scope are disposed at the end of the try block, before the finally
            // block deletes the folder.
            using var provider = services.BuildServiceProvider();
            using var scope = provider.CreateScope();
            var failures = new List<string>();
            foreach (var type in core.Select(d => d.ServiceType).Distinct())
            {
                try
                {
                    var resolved = scope.ServiceProvider.GetServices(type).ToList();
                    // An empty result or a null entry counts as a failure, just as an exception
                    // does, so one run reports every broken service.
                    if (resolved.Count == 0 || resolved.Any(r => r is null))
                        failures.Add($"{type}: nothing resolved");
                }
                catch (Exception ex)
                {
                    failures.Add($"{type}: {ex.GetType().Name}: {ex.Message}");
                }
            }

            Assert.Empty(failures);
            Assert.True(Directory.Exists(Path.Combine(dir, "db")));
            Assert.Equal(new Uri("http://127.0.0.1:5999/"),
                provider.GetRequiredService<IHttpClientFactory>().CreateClient("PlayerApi").BaseAddress);
        }
        finally
        {
            // An IOException during cleanup is ignored, so it cannot hide the test's own result.
            try { Directory.Delete(dir, recursive: true); } catch (IOException) { }
        }
    }
}
