/*
 * Maps the shared network check result to values for a status graphic: a signal level, a
 * connection image key and a pass or fail key. Each property reads CommonUtils.NetworkCheckObj on
 * every get. With no check object, they fall back to level 0, "modemconnection" and "testfail".
 */
using System;
using HP.SupportFramework.UI.ViewModel;
using NorlaFen.Models;

namespace NorlaFen.ViewModels
{
    public class GraphicalStatusVM : ViewModelBase
    {
        public GraphicalStatusVM()
        {

        }

        public int SignalStrength
        {
            get
            {
                int ReturnData = 0;
                if (CommonUtils.NetworkCheckObj != null)
                {
                    ReturnData = CommonUtils.NetworkCheckObj.SignalStrength;
                }
                // Integer division buckets the raw value: 87 gives 4, 100 gives 5, and 19 or less
                // gives 0.
                return ReturnData / 20;
            }            
        }

        public String ConnectionType
        {
            get
            {
                // The default stays when no check object exists or when the network type matches
                // none of the cases below.
                String ReturnData = "modemconnection";
                if (CommonUtils.NetworkCheckObj != null)
                {
                    if (CommonUtils.NetworkCheckObj.IsConnected)
                    {
                        switch (CommonUtils.NetworkCheckObj.NetworkType)
                        {
                            case NetworkDiag.connectionType.Disconnected:
                                ReturnData = "brokenconnection";
                                break;
                            case NetworkDiag.connectionType.Wired:
                                // Equal local and WAN addresses select the direct variant; any
                                // difference selects the modem one.
                                if (CommonUtils.NetworkCheckObj.IPAddress == CommonUtils.NetworkCheckObj.WanIP)
                                {
                                    ReturnData = "directconnection";
                                }
                                else
                                {
                                    ReturnData = "modemconnection";
                                }
                                break;
                            case NetworkDiag.connectionType.Wireless:
                                // Uses the same address test as the wired case, choosing between
                                // the two wireless keys.
                                if (CommonUtils.NetworkCheckObj.IPAddress == CommonUtils.NetworkCheckObj.WanIP)
                                {
                                    ReturnData = "directwirelessconnection";
                                }
                                else
                                {
                                    ReturnData = "wirelessconnection";
                                }
                                break;
                        }
                    }
                    else
                    {
                        ReturnData = "brokenconnection";
                    }
                }
                return ReturnData;                   
            }
        }

        public String Status
        {
            get
            {
                String ReturnData = "testfail";
                // Only a check object that exists and reports a connection yields "testok".
                if (CommonUtils.NetworkCheckObj != null && CommonUtils.NetworkCheckObj.IsConnected)
                {
                    ReturnData = "testok";
                }
                return ReturnData;
            }
        }
    }
}
