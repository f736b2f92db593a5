/*
 * Defines a tree of modules that share one configuration object, a logger holder and a
 * user-interface holder, plus an abstract bootloader contract and a dummy implementation.
 * Configuration is pushed down the tree by SetModuleConfiguration and gathered back up by
 * GetModuleConfiguration, both recursing through mModules. Each level builds its key prefix from
 * the prefix it receives plus the name of its own base type. BootloaderDummy wires up its child
 * modules in its constructor, and most of its operations throw NotImplemented.
 */
using System.Collections.Generic;
using System.Text;
using System.Reflection;

namespace Lanbenia
{
    #region Bootloader
    abstract internal class Module
    {
        /// <summary>
        /// Set by SetModuleConfiguration and GetModuleConfiguration to the incoming prefix plus
        /// this type's base type name and "_"; for BootloaderDummy with prefix "" it becomes
        /// "Bootloader_".
        /// </summary>
        protected string mConfigurationPrefix;

        /// <summary>
        /// Stays null until SetModuleConfiguration runs, so ChangeConfigurationParameter needs that
        /// call first.
        /// </summary>
        protected ConfigurationValues mConfig;

        #region Praeambel

        /// <summary>
        /// Child modules, visited in the order AddModule added them.
        /// </summary>
        protected List<Module> mModules = new List<Module>();
        protected abstract void SetConfiguration(ConfigurationValues config);
        protected abstract ConfigurationTypes GetConfiguration();
        /// <summary>
        /// Returns its argument so the caller can cast and keep a typed reference, as the
        /// BootloaderDummy constructor does.
        /// </summary>
        protected Module AddModule(Module newModule)
        {
            mModules.Add(newModule);
            return newModule;
        }

        public bool HasModuleBeenConfigured()
        {
            if (mConfig != null) return true;
            return false;
        }

        /// <summary>
        /// ReplaceParameter returns the old value. SetConfiguration is then reapplied to this
        /// module only, not to its children, and the stored prefix is left as it is.
        /// </summary>
        public string ChangeConfigurationParameter(string parameterNameEndsWith, string newValue)
        {
            string oldvalue = mConfig.ReplaceParameter(parameterNameEndsWith, newValue);
            SetConfiguration(mConfig);
            return oldvalue;
        }

        /// <summary>
        /// Unlike the other overload, this recomputes the prefix and pushes the configuration
        /// through the whole subtree.
        /// </summary>
        public void ChangeConfigurationParameter(string parameterNameEndsWith, string newValue, string prefix)
        {
            // Um den ConfigPrefix fuer den aktuellen layer zu setzen
            mConfig.ReplaceParameter(parameterNameEndsWith, newValue);
            SetModuleConfiguration(mConfig, prefix);
        }

        /// <summary>
        /// Uses the concrete type name, unlike the configuration prefix. For example, a root
        /// BootloaderDummy yields "BootloaderDummy\n" and passes "BootloaderDummy_" to each child,
        /// whose line then starts with that prefix.
        /// </summary>
        public string GetModuleNames(string prefix)
        {
            prefix += this.GetType().Name;
            StringBuilder sb = new StringBuilder(prefix + "\n");

            foreach (Module module in mModules)
            {
                sb.Append(module.GetModuleNames(prefix + "_"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Children are configured before this module's own SetConfiguration runs, and each child
        /// receives this module's prefix as its own starting prefix.
        /// </summary>
        public void SetModuleConfiguration(ConfigurationValues config, string prefix)
        {
            mConfig = config;
            mConfigurationPrefix = prefix + this.GetType().BaseType.Name + "_";
            foreach (Module module in mModules)
            {
                module.SetModuleConfiguration(config, mConfigurationPrefix);
            }
            SetConfiguration(config);
        }
        /// <summary>
        /// Also sets mConfigurationPrefix, so derived GetConfiguration can use it. Child
        /// configurations are added first, in child order, and this module's own configuration is
        /// added last.
        /// </summary>
        public ConfigurationTypes GetModuleConfiguration(string prefix)
        {
            mConfigurationPrefix = prefix + this.GetType().BaseType.Name + "_";
            ConfigurationTypes configInChild = new ConfigurationTypes();
            foreach (Module module in mModules)
            {
                configInChild.AddConfig(module.GetModuleConfiguration(mConfigurationPrefix));
            }
            configInChild.AddConfig(GetConfiguration());
            return configInChild;
        }

        public void InterruptThread(bool value)
        {
            mUserInterface.InterruptThread(value);
        }

        public bool IsThreadInterrupted()
        {
            return mUserInterface.IsThreadInterrupted();
        }

        public void AttachLogger(Logger logger)
        {
            mLogger.AttachLogger(logger);
        }
        public void UpdateLoggerFilter(ushort filter)
        {
            mLogger.UpdateFilter(filter);
        }

        /// <summary>
        /// Each module has its own holders, and Attach and Update calls reach only this module's
        /// holder; none of them are passed on to mModules.
        /// </summary>
        LoggerHolder mLogger = new LoggerHolder();
        UserInterfaceHolder mUserInterface = new UserInterfaceHolder();

        public void AttachUserInterface(UserInterface userInterface)
        {
            mUserInterface.AttachUserInterface(userInterface);
        }
        public void SetProgressBar(ushort value)
        {
            if (mUserInterface != null) mUserInterface.SetProgressBar(value);
        }
        public void Log(string logtext, ushort logType)
        {
            mLogger.Log(logtext, logType);
        }
        #endregion


    }

    abstract internal class Bootloader : Module
    {
        /// <summary>
        /// Public references that derived bootloaders fill in, typically in their constructor.
        /// </summary>
        public OdAccess mOdAccess = null;
        public Stack mStack = null;
        public Hardware mHardware = null;

        public abstract void ConnectWithMagic();
        public abstract void SendMagicCommando();
        public abstract bool CheckIfInBootloaderMode();

        public abstract void SendContinue();
        public abstract void SendReboot();
        public abstract void UploadFw(string filename);
        public abstract void UploadImg(string filename);
        public abstract void WriteToOTP(List<byte> dataToSend, ushort otpOffset);
        public abstract void AssignIpAddress(string ipAddress, string netmask, string gatewayIp);
        public abstract List<byte> GetVersion();

        public abstract void SkipInnerLayerForKeychange();
        public abstract List<byte> Send(List<byte> dataToSend, bool receive, bool doDeconstructAnswer);
        public abstract ushort GetCommand();
        public abstract bool GetIsEncrypted();
        public abstract List<byte> GetPlainData();
    }

    internal class BootloaderDummy : Bootloader
    {
        /// <summary>
        /// Order matters: OdAccessDummy must be added first because Stack is built with the
        /// hardware taken from it. All three references point to objects held in mModules.
        /// </summary>
        public BootloaderDummy()
        {
            mOdAccess = (OdAccess)AddModule(new OdAccessDummy());
            mHardware = mOdAccess.mHardware;
            mStack = (Stack)AddModule(new Stack(0, mHardware));
        }
        /// <summary>
        /// Bootloader operations on the dummy throw LanbeniaException with cause NotImplemented.
        /// </summary>
        public override void ConnectWithMagic() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void UploadFw(string filename) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void SendContinue() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void SendReboot() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void UploadImg(string filename) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void WriteToOTP(List<byte> dataToSend, ushort otpOffset) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void AssignIpAddress(string ipAddress, string netmask, string gatewayIp) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override List<byte> GetVersion() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }

        /// <summary>
        /// The configuration hooks and SkipInnerLayerForKeychange do nothing instead of throwing,
        /// so configuration calls on the dummy still run through its children without failing.
        /// </summary>
        protected override void SetConfiguration(ConfigurationValues config) { }
        protected override ConfigurationTypes GetConfiguration() { return null; }
        public override void SkipInnerLayerForKeychange() { }
        public override ushort GetCommand() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override bool GetIsEncrypted() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override List<byte> GetPlainData() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override List<byte> Send(List<byte> dataToSend, bool receive, bool doDeconstructAnswer) { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override bool CheckIfInBootloaderMode() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
        public override void SendMagicCommando() { throw new LanbeniaException("function is not not implemented", LanbeniaException.ExceptionCause.NotImplemented); }
    }
    #endregion
}
