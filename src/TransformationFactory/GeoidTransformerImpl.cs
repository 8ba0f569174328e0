/*
 * Adapts a Brimeto.ITRF.GeoidTransformer to the driver's IGeoidTransformer interface by creating
 * one instance in the constructor and forwarding each call to it unchanged. Dispose passes through
 * to that wrapped transformer, so disposing the wrapper is how it gets released.
 */
using System;
using System.Runtime.InteropServices;

using Brimeto.ITRF;

namespace TransformationFactory
{
    public class GeoidTransformerImpl : Brimeto.Ssi.DriverCommon.Core.IGeoidTransformer, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every member talks to the same
        /// transformer.
        /// </summary>
        private Brimeto.ITRF.GeoidTransformer m_geoidTransformer;
        public GeoidTransformerImpl()
        {
            m_geoidTransformer = new GeoidTransformer();
        }
        #region IGeoidTransformer Members

        public void Dispose()
        {
            m_geoidTransformer.Dispose();
        }

        public int Initialize(string geoidGridFileFullPath)
        {
            return m_geoidTransformer.Initialize(geoidGridFileFullPath);
        }

        public bool IsGeoidModelWGS84Based()
        {
            return m_geoidTransformer.IsGeoidModelWGS84Based();
        }

        public String GeoidModelName
        {
            get
            {
                return m_geoidTransformer.GeoidModelName;
            }
        }

        /// <summary>
        /// The ref parameters are only read: their values are copied into the by-value call below,
        /// so the caller's variables stay unchanged and only undulation is written.
        /// </summary>
        public int CalculateGeoidUndulation([In] ref double latitude, [In] ref double longitude, [In] ref double height, out double undulation)
        {
            return m_geoidTransformer.CalculateGeoidUndulation(latitude, longitude, height, out undulation);
        }
        /// <summary>
        /// Interface calls land here and are routed to the public overload, keeping a single
        /// forwarding path.
        /// </summary>
        int Brimeto.Ssi.DriverCommon.Core.IGeoidTransformer.CalculateGeoidUndulation([In] ref double latitude, [In] ref double longitude, [In] ref double height, out double undulation)
        {
            return CalculateGeoidUndulation(ref latitude, ref longitude, ref height, out undulation);
        }
        #endregion 
    }
   
}
