/*
 * Receives attribution callbacks by public method name, and only the conversion-data callback does
 * any work. It parses the JSON string through AppsFlyerHelper.ParseConversion into a dictionary.
 * It then copies the af_status and media_source entries as strings into the MetricsPersistanceInfo
 * instance and saves it once both are set. The other handlers have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    public Text callbacks;
		// Use this for initialization
		void Start ()
		{
				print ("AppsFlyerTrackerCallbacks on Start");
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}

    public void didReceiveConversionData(string conversionData)
    {
        // Converting json formatted data to Dictionary (<string, object> form)
        Dictionary<string, object> conversionDataDictionary = AppsFlyerHelper.ParseConversion(conversionData);

        MetricsPersistanceInfo metricsPersistanceInfo =  MetricsPersistanceInfo.Instance;
        if (conversionDataDictionary.ContainsKey("af_status")) {
            string result = System.Convert.ToString(conversionDataDictionary["af_status"]);
            metricsPersistanceInfo.AppsFlyerStatus = result;
        }
        else {
            // A missing key writes an empty string rather than keeping the earlier value, so each
            // callback fully replaces both stored fields.
            metricsPersistanceInfo.AppsFlyerStatus = string.Empty;
        }
        if(conversionDataDictionary.ContainsKey("media_source")){
            string result = System.Convert.ToString(conversionDataDictionary["media_source"]);
            metricsPersistanceInfo.AppsFlyerMediaSource = result;
        }
        else {
            metricsPersistanceInfo.AppsFlyerMediaSource = string.Empty;
        }
        metricsPersistanceInfo.Save();
    }

		public void didReceiveConversionDataWithError(string error)
		{
		}

		public void didFinishValidateReceipt (string validateResult)
		{
		}

		public void didFinishValidateReceiptWithError (string error)
		{
		}

    public void onAppOpenAttribution(string validateResult)
    {
    }

    public void onAppOpenAttributionFailure(string error)
    {
    }

    public void onInAppBillingSuccess()
    {
    }

    public void onInAppBillingFailure(string error)
    {
    }

		/// <summary>
		/// Calls to printCallback, argument evaluation included, are dropped from builds that
		/// define neither DEVELOPMENT_BUILD nor UNITY_EDITOR.
		/// </summary>
		[System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
		[System.Diagnostics.Conditional("UNITY_EDITOR")]
		void printCallback(string str) {
				Debug.Log (str);
		}
}
