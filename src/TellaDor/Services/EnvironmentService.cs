/*
 * Holds the current daytime and weather. SceneEnvironmentService starts with a default
 * configuration of DAY and SUNNY, the first enum values, and SetEnvironment swaps in a new
 * configuration and then notifies OnEnvConfiguration subscribers.
 */
using System;

namespace TellaDor.Services.EnvironmentService
{
    public interface IEnvironmentService
    {
        event Action<IEnvironmentConfiguration> OnEnvConfiguration;
        IEnvironmentConfiguration EnvironmentConfig { get; }
    }

    public class SceneEnvironmentService : IEnvironmentService
    {
        public event Action<IEnvironmentConfiguration> OnEnvConfiguration;
        public IEnvironmentConfiguration EnvironmentConfig { get; private set; } = new EnvironmentConfiguration();

        /// <summary>
        /// SetEnvironment is not part of IEnvironmentService, so only code that holds the concrete
        /// class can change the environment.
        /// </summary>
        public void SetEnvironment(IEnvironmentConfiguration configuration)
        {
            // The value is stored before the event fires, so handlers that read EnvironmentConfig
            // see the new value. A null configuration is stored and passed on as it is.
            EnvironmentConfig = configuration;
            OnEnvConfiguration?.Invoke(configuration);
        }
    }

    public interface IEnvironmentConfiguration
    {
        EnvironmentParams.TDaytime CurrentDaytime { get; }
        EnvironmentParams.TWeather CurrentWeather { get; }
    }

    public class EnvironmentConfiguration : IEnvironmentConfiguration
    {
        public EnvironmentParams.TDaytime CurrentDaytime { get; set; }
        public EnvironmentParams.TWeather CurrentWeather { get; set; }
    }

    public static class EnvironmentParams
    {
        public enum TDaytime { DAY, NIGHT }
        public enum TWeather { SUNNY, RAIN }
    }
}
