using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Lanbenia
{
    /// <summary>
    /// Manager for the stack consisting of serveral "Layer"-objects.
    /// </summary>
    internal class Stack : Module
    {
        #region Fields

        /// <summary>
        /// Data stored for each layer. I.e. configuration/parameter/etc.
        /// </summary>
        protected LayerAttributes[] mStackAttributes;
        /// <summary>
        /// Array of layers.
        /// </summary>
        protected Layer[] mStackLayer;
        /// <summary>
        /// ID/Number of the top layer.
        /// </summary>
        protected short mTopLayerId;
        /// <summary>
        /// ID/Number of the lowest layer.
        /// </summary>
        protected short mBottomLayerId;

        private UInt16 mLayerCnt;
        /// <summary>
        /// Linking the layers is deferred to the first CreateMessage or DeconstructMessage. Layers
        /// added or replaced after that are not relinked.
        /// </summary>
        private bool layersAreArranged;

        private Hardware mHardware;

        /// <summary>
        /// A hook to be executed in case a communications exception is thrown.
        /// </summary>
        /// <remarks>Can be used to close the port so that the drive can receive the command sequence correctly.</remarks>
        public static IExceptionHook ExceptionHook;

        /// <summary>
        /// Used to get custom attributes/parameters of the module.
        /// </summary>
        /// <param name="config">Configuration to be set.</param>
        /// <remarks>This method is used internally to add parameters, etc. to the module.</remarks>
        protected override void SetConfiguration(ConfigurationValues config)
        {}

        /// <summary>
        /// Used to set custom attributes/parameters of the module.
        /// </summary>
        /// <returns>the config</returns>
        /// <remarks>This method is used internally to read/obtain parameters, etc. from the module.</remarks>
        protected override ConfigurationTypes GetConfiguration()
        {
            // The stack has no configuration of its own.
            return null;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="layerCnt">Number of layers</param>
        /// <param name="hardware">Hardware used to exchange data</param>
        public Stack(UInt16 layerCnt, Hardware hardware)
        {
            // Every attribute slot gets an object here. The layer slots start empty and must all
            // be filled through AddLayer before the first message.
            mLayerCnt = layerCnt;
            mStackLayer = new Layer[layerCnt];
            mStackAttributes = new LayerAttributes[layerCnt];
            for (short i = 0; i < layerCnt; i++)
            {
                mStackAttributes[i] = new LayerAttributes();
            }
            mHardware = hardware;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used to send a list with bytes over the stack. <br/>
        /// CreateMessage() and DeconstructMessage() are called. <br/>
        /// If receive == true, the function waits reception of the message. <br/>
        /// </summary>
        /// <param name="dataToSend">List of bytes in which the data representation is stored.</param>
        /// <param name="maximalSendingAttempts">Maximal sending attempts.</param>
        /// <param name="receive">If set, the function waits for reception.</param>
        /// <param name="doDeconstructAnswer">If TRUE the answer is deconstructed (done by the Module class). If FALSE, the answer is directly returned and
        /// not deconstructed. This can be useful if a multitude of answers follow each other and should be deconstructed afterwards simultaneously 
        /// (e.g. network analyzer).</param>
        /// <returns>List of bytes containing the data of the received message.</returns>
        public List<byte> Send(List<byte> dataToSend, UInt16 maximalSendingAttempts, bool receive, bool doDeconstructAnswer)
        {
            List<byte> data;
            UInt16 i = 1;

            // The message is encoded once before the loop, so every retry resends the same encoded
            // bytes.
            CreateMessage(ref dataToSend);

            do
            {
                try
                {
                    // i is passed by reference, so the hardware may advance the attempt count
                    // itself, and the limit check below sees that value.
                    data = mHardware.Send(dataToSend, receive, maximalSendingAttempts, ref i);

                    // When receive is false, the hardware's return value is handed back without
                    // being deconstructed.
                    if (receive)
                    {
                        if (doDeconstructAnswer)
                        {
                            DeconstructMessage(ref data);
                        }
                    }
                    break;

                }
                catch (LanbeniaException ex)
                {
                    // The hardware is closed only when the static hook asks for it. A failure
                    // while closing is ignored, so the original exception is the one handled.
                    if (Stack.ExceptionHook != null && Stack.ExceptionHook.CloseHardware(ex))
                    {
                        try { mHardware.Close(); }
                        catch (LanbeniaException) { }                         
                    }

                    // An interrupt is never retried. Otherwise the call gives up once i reaches
                    // maximalSendingAttempts, and 0 means no limit. E.g. with 3, and i left alone
                    // by the hardware, the third failure is thrown.
                    if ((ex.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted) ||
                        (i >= maximalSendingAttempts && maximalSendingAttempts != 0))
                    {
                        throw ex;
                    }
                    Log(ex.Message, Logger.DEBUG_ERR);
                    Log("retry", Logger.DEBUG);
                    i++;
                }
            } while (true);
            return data;
        }

        /// <summary>
        /// Used to receive a list with bytes and the payload is slipped from.
        /// </summary>
        /// <param name="maximalReceivingAttempts">Maximal number of receiving attempts</param>
        /// <param name="doDeconstructAnswer">If TRUE the answer is deconstructed (done by the Module class). If FALSE, the answer is directly returned and
        /// not deconstructed. This can be useful if a multitude of answers follow each other and should be deconstructed afterwards simultaneously 
        /// (e.g. network analyzer).</param>
        /// <returns>List of data</returns>
        public List<byte> Receive(UInt16 maximalReceivingAttempts, bool doDeconstructAnswer)
        {
            List<byte> data;
            UInt16 attempt;
            attempt = 1;
            do
            {
                // The interrupt flag is checked before every attempt. It is cleared before
                // throwing so the next call starts uninterrupted, and the hardware is closed
                // first.
                if (IsThreadInterrupted())
                {
                    Log("interrupted", Logger.DEBUG);
                    InterruptThread(false);
                    mHardware.Close();
                    throw new LanbeniaException("interrupted by user", LanbeniaException.ExceptionCause.Interrupted);
                }

                try
                {
                    data = mHardware.Receive();
                    if (doDeconstructAnswer)
                    {
                        DeconstructMessage(ref data);
                    }
                    break;
                }
                catch (LanbeniaException ex)
                {
                    // Unlike Send, every failed receive closes the hardware, whatever the hook
                    // says.
                    try { mHardware.Close(); }
                    catch (LanbeniaException){}

                    if ((ex.GetExceptionCause == LanbeniaException.ExceptionCause.Interrupted) ||
                        (attempt >= maximalReceivingAttempts && maximalReceivingAttempts != 0))
                    {
                        throw ex;
                    }

                    Log(ex.Message, Logger.DEBUG_ERR);
                    Log("retry", Logger.DEBUG);
                    attempt++;
                }
            } while (true);

            return data;
        }

        /// <summary>
        /// Add a layer/module to the stack.
        /// </summary>
        /// <param name="layer">Layer/module.</param>
        /// <param name="layerNr">Layer number.</param>
        /// <example>DMC.exe --layer3=CAN</example>
        public void AddLayer(Layer layer, int layerNr)
        {
            // layerNr is the position in the stack, with 0 as the bottom. The layer is also
            // registered as a module.
            mStackLayer[layerNr] = (Layer)AddModule(layer);
        }

        private void ArrangeLayers()
        {
            // Check for correct number of layers
            if (mLayerCnt < 1)
            {
                throw new LanbeniaException(
                    "number of layers is less than 1",
                    LanbeniaException.ExceptionCause.Unspecified);
            }

            // Set up pointers to lower layers of the stack
            for (int i = 1; i < mLayerCnt; i++)
            {
                // Each layer above position 0 points down to its neighbour. With a single layer
                // neither loop runs, and that layer is both top and bottom.
                mStackLayer[i].LowerLayer = mStackLayer[i - 1];
            }

            // Set up pointers to upper layers of the stack
            for (int i = mLayerCnt - 2; i >= 0; i--)
            {
                mStackLayer[i].UpperLayer = mStackLayer[i + 1];
            }

            // Define the top and the bottom layer of the stack
            mTopLayerId = Convert.ToInt16(mLayerCnt - 1);
            mBottomLayerId = 0;
        }

        private Int16 NameToId(string layerName)
        {
            for (int i = 0; i < mLayerCnt; i++)
            {
                if (mStackLayer[i].LayerName == layerName)
                {
                    // This returns the layer's own LayerId, not i, and callers index
                    // mStackAttributes with it, so LayerId must equal the position. With duplicate
                    // names, the lowest position wins.
                    return mStackLayer[i].LayerId;
                }
            }
            throw new LanbeniaException(
                "Layer " + layerName + " was not found in stack",
                LanbeniaException.ExceptionCause.Unspecified);
        }

        /// <summary>
        /// Set layer parameters (attribute config)
        /// </summary>
        /// <param name="layerName">Layer name</param>
        /// <param name="attribute">Attribute</param>
        /// <param name="value">Value</param>
        public void SetLayerParameters(string layerName, string attribute, string value)
        {
            try
            {
                mStackAttributes[NameToId(layerName)].Set(LayerAttributes.typeConfig, attribute, value);
            }
            catch (LanbeniaException ex)
            {
                // An unknown layer and an unknown attribute end in the same exception, with the
                // original kept as the inner exception.
                throw new LanbeniaException(
                    ex,
                    attribute + " is no configuration attribute of layer " + layerName + ", or " + layerName + " is no layer of stack.");
            }
        }

        /// <summary>
        /// Get all attributes (configurations only)
        /// </summary>
        /// <returns>Configuration of all stack layers</returns>
        public LayerAttributes[] GetAllAttributes()
        {
            LayerAttributes[] readback = new LayerAttributes[mLayerCnt];

            for (Int16 i = 0; i < mLayerCnt; i++)
            {
                readback[i] = new LayerAttributes();
                // Only the configuration part is copied into fresh objects; info values and plain
                // data are not.
                readback[i].Set(LayerAttributes.typeConfig, mStackAttributes[i].GetConfig());
            }

            return readback;
        }

        /// <summary>
        /// Set all attributes.
        /// </summary>
        /// <param name="stackAttributes">Layer configuration.</param>
        public void SetAllAttributes(LayerAttributes[] stackAttributes)
        {
            // The caller's array is stored, not copied, so later changes to it show up in the
            // stack. Its length is expected to match the layer count.
            mStackAttributes = stackAttributes;
        }

        /// <summary>
        /// Used to access information values of the stack
        /// </summary>
        /// <param name="layerName">Name of the layer to obtain information from.</param>
        /// <param name="attribute">Name of requested attribute to be read.</param>
        /// <returns>Value of the requested attribute.</returns>
        public string GetInfo(string layerName, string attribute)
        {
            if (!mStackAttributes[NameToId(layerName)].Contains(LayerAttributes.typeInfo, attribute))
            {
                throw new LanbeniaException(
                    "info " + attribute + " does not exist",
                    LanbeniaException.ExceptionCause.Unspecified);
            }

            return mStackAttributes[NameToId(layerName)].Get(LayerAttributes.typeInfo, attribute);
        }

        /// <summary>
        /// Returns plain data of requested layer
        /// </summary>
        /// <param name="layerName">Layer name</param>
        /// <returns>List of bytes</returns>
        public List<byte> GetPlainData(string layerName)
        {
            // A copy is returned, so callers cannot alter the stored bytes.
            return new List<byte>(mStackAttributes[NameToId(layerName)].PlainData);
        }

        /// <summary>
        /// This function takes an application message and transforms it into a series of bytes (packet) to be handed to the 
        /// hardware module of the stack, which handles the transfer of the packet to the motor controller.
        /// </summary>
        /// <param name="data">Reference to a component array which is expected to be the block of data to be transferred from
        /// the module calling this function.</param>
        public void CreateMessage(ref List<byte> data)
        {
            // Arrange layers the first time CreateMessage() is called
            if (layersAreArranged == false)
            {
                ArrangeLayers();
                layersAreArranged = true;
            }

            try
            {
                // Outgoing data enters at the top layer and is replaced through ref as it passes
                // down.
                mStackLayer[mTopLayerId].PutData(ref data, ref mStackAttributes);
            }
            catch (LanbeniaException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The function is responsible for removing the information about the protocol that is internally used and passing
        /// the user data to those who need it in the form of an array.
        /// </summary>
        /// <param name="data">Reference to a component array which is expected to contain the incoming packet bytes received from the
        /// hardware module.</param>
        public void DeconstructMessage(ref List<byte> data)
        {
            // Arrange layers the first time DeconstructMessage() is called 
            if (layersAreArranged == false)
            {
                ArrangeLayers();
                layersAreArranged = true;
            }
            try
            {
                // Incoming data enters at the bottom layer and is unwrapped on the way up.
                mStackLayer[mBottomLayerId].GetData(ref data, ref mStackAttributes);
            }
            catch (LanbeniaException ex)
            {
                throw ex;
            }
        }
        #endregion
    }
}
