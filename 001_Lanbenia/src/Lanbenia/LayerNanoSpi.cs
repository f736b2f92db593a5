using System.Collections.Generic;

namespace Lanbenia
{
    /// <summary>
    /// SPI framing layer between LayerComToSpi and LayerLanbeniaIntern. No bytes are defined at
    /// this level, so it adds and removes none and has no configuration of its own.
    /// </summary>
    class LayerNanoSpi : Layer
    {
        public static string LAYER_NAME = "LayerNanoSpi";

        public LayerNanoSpi(short layerId)
            : base(layerId, LAYER_NAME)
        {
        }

        override protected void CheckAttributes(LayerAttributes layerAttributes) { }
        override protected void SetConfiguration(ConfigurationValues config) { }
        override protected ConfigurationTypes GetConfiguration() { return null; }
        override protected void AddData(ref List<byte> data, ref LayerAttributes[] stackAttributes) { }
        override protected void RemoveData(ref List<byte> data, ref LayerAttributes[] stackAttributes) { }
    }
}
