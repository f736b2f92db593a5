using System;
using System.Collections.Generic;

namespace Lanbenia
{
    /// <summary>
    /// Base klass for all bus topology layers (NanoFieldbusInterface, NanoProtocol, NodeCom, ModuleCom, Interface e.g. COM1, Node e.g. CANoe). Layers contact themselfeves. 
    /// </summary>
    internal abstract class Layer : Module
    {
        private Layer mLowerLayer;
        private Layer mUpperLayer;
        private short mLayerId;
        private string mLayerName;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Layer(short layerId, string layerName)
        {
            mLayerId = layerId;
            mLayerName = layerName;
        }

        public string LayerName
        {
            get
            {
                return mLayerName;
            }
        }

        public short LayerId
        {
            get
            {
                return mLayerId;
            }
        }

        public Layer LowerLayer
        {
            set
            {
                mLowerLayer = value;
            }
        }

        public Layer UpperLayer
        {
            set
            {
                mUpperLayer = value;
            }
        }

        /// <summary>
        /// Checks whether a specified attribute is present in the configuration.
        /// </summary>
        /// <param name="configurationAttribute">Attribute which shall be checked.</param>
        /// <exception cref="LanbeniaException">If 'configurationAttribute' hasn't been found in the configuration.</exception>
        protected void IsConfigurationExisting(LayerAttributes layerAttributes, string configurationAttribute)
        {
            if (!layerAttributes.Contains(LayerAttributes.typeConfig, configurationAttribute))
            {
                throw new LanbeniaException("Configuration does not contain \"" + configurationAttribute + "\"", LanbeniaException.ExceptionCause.Unspecified);
            }
        }


        /// <summary>
        /// Send path: logs the input, validates this layer's configuration, lets the layer add its
        /// bytes, then recurses downward. stackAttributes must hold an entry at every LayerId in
        /// the chain.
        /// </summary>
        public void PutData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            int startCount = data.Count;
            String hexDump = "";
            int i;

            // create hex dump for logging
            for (i = 0; i < data.Count; i++)
            {
                hexDump += data[i].ToString("X2") + " ";
            }
            // An empty stream is logged as "-" so the log line never ends in nothing.
            if (data.Count == 0)
            {
                hexDump = "-";
            }
            Log("", Logger.LAYER);
            Log("the following " + data.Count + " Byte were passed to " + mLayerName + ": " + hexDump, Logger.LAYER);

            // check 'data' correctness
            try
            {
                // Validation runs before AddData so a bad configuration throws before any bytes
                // are appended.
                CheckAttributes(stackAttributes[this.LayerId]);

                // pass down
                AddData(ref data, ref stackAttributes);
                // Configuration is cleared after use, so every send must set the config values
                // again or the next CheckAttributes call will fail.
                stackAttributes[this.LayerId].Clear(LayerAttributes.typeConfig);
                // Reports only the bytes this layer added, e.g. 5 bytes in and 9 out logs "added 4
                // Byte".
                Log(mLayerName + " added " + (data.Count - startCount) + " Byte", Logger.LAYER);

                // if other layer is connected, put data on; otherwise end
                if (mLowerLayer != null)
                {
                    // The lowest layer has no lower neighbour, so the finished stream is logged
                    // there instead of being passed on.
                    mLowerLayer.PutData(ref data, ref stackAttributes);
                }
                else
                {
                    // don't log "the following data where passed to LayerX" if there is no LayerX
                    hexDump = "";
                    for (i = 0; i < data.Count; i++)
                    {
                        hexDump += data[i].ToString("X2") + " ";
                    }
                    Log("Complete data stream is: " + hexDump, Logger.LAYER);              
                }
            }
            catch (LanbeniaException e)
            {
                // Rethrowing with "throw e" resets the stack trace to this frame.
                throw e;
            }
        }

        /// <summary>
        /// Receive path: runs bottom-up, each layer stripping its bytes before passing the rest to
        /// the layer above.
        /// </summary>
        public void GetData(ref List<byte> data, ref LayerAttributes[] stackAttributes)
        {
            // keep plain received data for the higher layer and for the user
            stackAttributes[this.LayerId].PlainData = data.ToArray();

            // pass up ([recursive call])
            // clear all dynamic fields before ([important])
            try
            {
                // Old info values are cleared first so values from an earlier receive cannot reach
                // the caller when RemoveData does not set a key this time.
                stackAttributes[this.LayerId].Clear(LayerAttributes.typeInfo);
                RemoveData(ref data, ref stackAttributes);

                // if upper layer is connected, yield data to it; otherwise end
                if (mUpperLayer != null)
                {
                    // The topmost layer has no upper neighbour, so the recursion ends there and
                    // data holds the remaining payload.
                    mUpperLayer.GetData(ref data, ref stackAttributes);
                }
            }
            catch (LanbeniaException e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Adds own data to List<byte> 'data'. Attributes need yet to be added to the stack ('stackAttributes')!
        /// </summary>
        /// <param name="data">Byte stream. This parameter shall be modified.</param>
        /// <param name="stackAttributes">All LayerAttributes objects shall be stored in here. This is how the attributes get bucket brigade forwarded to the user.</param>
        protected abstract void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes);


        /// <summary>
        /// Removes own data from List<byte> 'data'. Attributes need yet to be extracted from the stack ('stackAttributes')!
        /// </summary>
        /// <param name="data">Byte stream. This parameter shall be modified.</param>
        /// <param name="stackAttributes">All LayerAttributes objects are stored in here.</param>
        protected abstract void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes);

        /// <summary>
        /// Checks whether config fields are set correctly by the user ('layerAttributes.Get(LayerAttributes.typeConfig, "TargetAddress")' for example). Runtime attributes ('layerAttributes.Get(LayerAttributes.typeInfo, "TargetAddress")' for example) are generated within AddData()!
        /// Should always be overwritten. Generally the implementation has the following structure: if ("TargetAddress" is missing or transgresses 127) throw new LanbeniaException(... , E_InconsistentConfig); 
        /// </summary>
        protected abstract void CheckAttributes(LayerAttributes layerAttributes);
    }
}
