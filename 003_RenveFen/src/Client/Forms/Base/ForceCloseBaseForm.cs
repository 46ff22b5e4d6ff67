using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using RenveFen.Client.Helpers.Events;
using RenveFen.Data;
using RenveFen.Utilities.Exceptions;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Base
{
    /// <summary>
    /// Base of the server-backed dialogs (LockBaseForm, GridBaseForm and the dialogs on them): the form counterpart of
    /// RefreshControl. It keeps the XML the dialog was loaded from, parses the "/u/d" local data (calculation type and
    /// number formats), and while open reacts to Program.DoRefresh: a REFRESH, a matching CALC-REFRESH or a
    /// REPAINT-CALCULATION reloads it through DoRefresh. It closes itself when the main form forces shutdown
    /// (AutoCloseBaseForm).
    /// </summary>
    public class ForceCloseBaseForm : AutoCloseBaseForm
    {
        private IDisposable _refreshObserver;

        protected CalcType ThisCalculationType { get; set; }

        protected string XML { get; private set; }

        protected string LocalDataXML { get; private set; }

        protected Dictionary<string, object> LocalData { get; private set; }

        public int CompanyID { get; set; }

        public string CalculationType { get; set; }

        public int CalculationID { get; set; }

        protected string NumberFormat = string.Empty;
        protected string PercentageFormat = string.Empty;
        protected string ExchangeRateFormat = string.Empty;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (DesignMode)
                return;
            try
            {
                IObservable<EventPattern<RefreshWindowEventArgs>> refreshObservable = Observable.FromEventPattern<RefreshWindowEventArgs>(evt => Program.RefreshWindow += evt, evt => Program.RefreshWindow -= evt);
                _refreshObserver = refreshObservable.Subscribe(evt => RefreshForm(evt.Sender, evt.EventArgs));
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _refreshObserver?.Dispose();
            _refreshObserver = null;
            base.OnFormClosed(e);
        }

        /// <summary>
        /// A CALC-REFRESH is for this dialog when it names the dialog's calculation type and id.
        /// </summary>
        protected virtual bool IsMatch(IDictionary<string, string> refreshArgs)
        {
            return refreshArgs.ContainsKey("CalculationType") && refreshArgs.ContainsKey("CalculationID") && refreshArgs["CalculationType"] == CalculationType && refreshArgs["CalculationID"] == CalculationID.ToString();
        }

        /// <summary>
        /// Keeps the XML, parses its "/u/d" local data through ProcessUpdateLocalData, then hands the whole document to
        /// ParseXML.
        /// </summary>
        protected void ParseReceivedXML(string receivedXML)
        {
            XML = receivedXML;

            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            XPathDocument doc = new XPathDocument(XmlReader.Create(new StringReader(receivedXML), settings));

            XPathNavigator root = doc.CreateNavigator();
            XPathNavigator rootData = root.SelectSingleNode("/u/d");

            if (rootData != null)
            {
                LocalDataXML = rootData.OuterXml;
                LocalData = ProcessUpdateLocalData(rootData);
            }

            ParseXML(root);
        }

        protected virtual void RefreshForm(object sender, RefreshWindowEventArgs e)
        {
            try
            {
                if (e.InvalidateLock && LockInfo != null)
                    LockInfo.LockID = Guid.Empty;

                bool requiresRefresh = false;

                if (e.Objects != null)
                {
                    if (e.Objects.ContainsKey("REFRESH"))
                        requiresRefresh = true;

                    if (e.Objects.ContainsKey("CALC-REFRESH") && IsMatch(e.Objects))
                        requiresRefresh = true;

                    if (e.Objects.ContainsKey("REPAINT-CALCULATION") && ThisCalculationType != null)
                        requiresRefresh = true;
                }

                if (requiresRefresh)
                    DoRefresh();
            }
            catch (NoDataException)
            {
                Close();
            }
            catch (Exception ex)
            {
                Program.HandleError(ex);
            }
        }

        /// <summary>
        /// Reloads the dialog's data; dialogs that show server data override it.
        /// </summary>
        public virtual void DoRefresh()
        {
        }

        protected virtual Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            ThisCalculationType = XmlHelpers.ParseAndCreateFromXML<CalcType>(data, null);
            result["CalcType"] = ThisCalculationType;

            if (ThisCalculationType != null)
            {
                NumberFormat = ThisCalculationType.NumberFormat;
                PercentageFormat = ThisCalculationType.PercentageFormat;
                ExchangeRateFormat = ThisCalculationType.ExchangeRateFormat;
            }

            return result;
        }

        protected virtual void ParseXML(XPathNavigator root)
        {
        }
    }
}
