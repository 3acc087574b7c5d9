// Stand-in for Common.Logging.Log4Net208's Log4NetLoggerFactoryAdapter: hands each Common.Logging logger
// to the log4net logger of the same name. configType INLINE configures log4net from the <log4net>
// section of the program's configuration file, FILE from the file that configFile names; any other
// value leaves log4net as the program configured it.
using System;
using System.IO;
using Common.Logging.Configuration;
using Common.Logging.Factory;
using log4net.Config;

namespace Common.Logging.Log4Net
{
    public class Log4NetLoggerFactoryAdapter : AbstractCachingLoggerFactoryAdapter
    {
        public Log4NetLoggerFactoryAdapter(NameValueCollection properties)
        {
            var configType = ArgUtils.GetValue(properties, "configType", string.Empty).ToUpperInvariant();
            if (configType == "INLINE")
            {
                XmlConfigurator.Configure();
            }
            else if (configType == "FILE")
            {
                var configFile = ArgUtils.GetValue(properties, "configFile");
                XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, configFile)));
            }
        }

        protected override ILog CreateLogger(string name)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(name).Logger);
        }
    }
}
