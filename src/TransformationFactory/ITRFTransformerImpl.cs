/*
 * Adapts a Brimeto.ITRF.ITRFTransformer to the driver's IITRFTransformer interface by creating one
 * instance per wrapper and forwarding each call with its arguments unchanged. The interface
 * declares positions and epochs as [In] ref doubles, and the public methods pass copies of them by
 * value. Callers' variables therefore stay untouched, and results come back only through return
 * values or out parameters. The explicit interface members delegate to the public methods, so both
 * routes share one call.
 */
using System.Runtime.InteropServices;

using Brimeto.ITRF;

namespace TransformationFactory
{
    public class ITRFTransformerImpl : Brimeto.Ssi.DriverCommon.Core.IITRFTransformer
    {
        /// <summary>
        /// Set once in the constructor; every member uses this instance.
        /// </summary>
        private ITRFTransformer m_itrfTransformer;
        public ITRFTransformerImpl()
        {
            m_itrfTransformer = new ITRFTransformer();
        }
        #region IITRFTransformer Members

        public string GetDatumNameFromPosition([In] ref double latitude, [In] ref double longitude, [In] ref double height)
        {
            return m_itrfTransformer.GetDatumNameFromPosition(latitude, longitude, height);
        }

        /// <summary>
        /// Returns the wrapped transformer's reference epoch for the named frame as-is.
        /// </summary>
        public double GetFrameReferenceEpoch(string frame)
        {
            return m_itrfTransformer.GetFrameReferenceEpoch(frame);
        }

        /// <summary>
        /// The source coordinates at srcEpoch in sourceFrame are handed over with longPlateName and
        /// the target frame and epoch. The bool result and destL, destG and destH come straight
        /// from the wrapped transformer.
        /// </summary>
        public bool Transform(string sourceFrame, string longPlateName, [In] ref double srcEpoch, [In] ref double srcL, [In] ref double srcG, [In] ref double srcH, string destinationFrame, [In] ref double destEpoch, out double destL, out double destG, out double destH)
        {
            return m_itrfTransformer.Transform(sourceFrame, longPlateName, srcEpoch, srcL, srcG, srcH, destinationFrame, destEpoch, out  destL, out  destG, out  destH);
        }
        string Brimeto.Ssi.DriverCommon.Core.IITRFTransformer.GetDatumNameFromPosition([In] ref double latitude, [In] ref double longitude, [In] ref double height)
        {
            return GetDatumNameFromPosition(ref latitude, ref longitude, ref height);
        }

        /// <summary>
        /// Routes interface callers through the public Transform.
        /// </summary>
        bool Brimeto.Ssi.DriverCommon.Core.IITRFTransformer.Transform(string sourceFrame, string longPlateName, [In] ref double srcEpoch, [In] ref double srcL, [In] ref double srcG, [In] ref double srcH, string destinationFrame, [In] ref double destEpoch, out double destL, out double destG, out double destH)
        {
            return Transform(sourceFrame, longPlateName, ref srcEpoch, ref srcL, ref srcG, ref srcH, destinationFrame, ref destEpoch, out destL, out destG, out destH);
        }


        #endregion
    }
}
