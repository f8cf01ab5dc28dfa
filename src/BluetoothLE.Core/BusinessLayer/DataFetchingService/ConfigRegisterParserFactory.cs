namespace BluetoothLE.Core.BusinessLayer.DataFetchingService
{
    /// <summary>
    /// Chooses the processor for the configuration files of the connected firmware. Firmware 5.x,
    /// 6.x and 7.x all send the layout ConfigFileParser reads, so every revision gets the same
    /// processor; a firmware with another layout would get its own here.
    /// </summary>
    public class ConfigRegisterParserFactory
    {
        private readonly ConfigFileProcessor _configFileProcessor = new ConfigFileProcessor();

        public virtual ConfigFileProcessor GetConfigFileProcessor(string firmwareRevision)
        {
            return _configFileProcessor;
        }
    }
}
