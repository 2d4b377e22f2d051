/*
 * Builds and parses the text messages exchanged with the agent service. Encode turns a Commands
 * value into its wire name and appends each parameter after a "{|}" delimiter. Decode splits a
 * reply on the same delimiter into fields. Both are static and keep no state.
 */
using System;
using System.Collections.Generic;

namespace BriroDor.Components
{
    class AgentInterpreter
    {
        public enum Commands
        {
            CMD_USERAUTHENTICATE = 0,
            CMD_COMPUTERAUTHENTICATE,
            CMD_ISLICENSED,
            CMD_ISAPIURLUSERDEFINED,
            CMD_ISAUTHENTICATED,
            CMD_ISFILTERON,
            CMD_STARTFILTER,
            CMD_STOPFILTER,
            CMD_UNAUTHORIZEUSER,
            CMD_GETPRODUCTVERSION,
            CMD_GETINSTALLDIR
        };

        public AgentInterpreter() { }
        private const string CMD_STR_USERAUTHENTICATE  = "UserAuthenticate";
        private const string CMD_STR_COMPUTERAUTHENTICATE = "ComputerAuthenticate";
        private const string CMD_STR_ISAPIURLUSERDEFINED = "IsApiUrlUserDefined";
        private const string CMD_STR_ISLICENSED = "IsLicensed";
        private const string CMD_STR_ISAUTHENTICATED = "IsAuthenticated";
        private const string CMD_STR_ISFILTERON = "IsFilterOn";
        private const string CMD_STR_STARTFILTER = "StartFilter";
        private const string CMD_STR_STOPFILTER = "StopFilter";
        private const string CMD_STR_UNAUTHORIZEUSER = "UnauthorizeUser";
        private const string CMD_STR_DELIMITER = "{|}";

        /// <summary>
        /// Builds "Name{|}p1{|}p2…"; for example, CMD_USERAUTHENTICATE with {"u","p","w","l"} gives
        /// "UserAuthenticate{|}u{|}p{|}w{|}l". Parameters are appended as they are, so one that
        /// contains "{|}" becomes extra fields on decode.
        /// </summary>
        public static Boolean Encode(out string sMsg, Commands command, Array arrayParams)
        {
            Boolean bRetVal = false;

            sMsg = "";

            try
            {
                switch (command)
                {
                    case Commands.CMD_USERAUTHENTICATE:
                        // Fewer than three parameters returns false with sMsg empty. A null array
                        // throws at Length and the catch gives the same result.
                        if (arrayParams.Length < 3)
                            return bRetVal;
                        sMsg = CMD_STR_USERAUTHENTICATE;
                        break;

                    case Commands.CMD_COMPUTERAUTHENTICATE:
                        sMsg = CMD_STR_COMPUTERAUTHENTICATE;
                        break;

                    case Commands.CMD_ISLICENSED:
                        sMsg = CMD_STR_ISLICENSED;
                        break;

                    case Commands.CMD_ISAPIURLUSERDEFINED:
                        sMsg = CMD_STR_ISAPIURLUSERDEFINED;
                        break;

                    case Commands.CMD_ISAUTHENTICATED:
                        sMsg = CMD_STR_ISAUTHENTICATED;
                        break;

                    case Commands.CMD_STARTFILTER:
                        sMsg = CMD_STR_STARTFILTER;
                        break;

                    case Commands.CMD_STOPFILTER:
                        sMsg = CMD_STR_STOPFILTER;
                        break;

                    case Commands.CMD_ISFILTERON:
                        sMsg = CMD_STR_ISFILTERON;
                        break;

                    case Commands.CMD_UNAUTHORIZEUSER:
                        sMsg = CMD_STR_UNAUTHORIZEUSER;
                        break;

                    // These two have no name constant, so the enum member name itself, such as
                    // "CMD_GETINSTALLDIR", is sent.
                    case Commands.CMD_GETPRODUCTVERSION:
                    case Commands.CMD_GETINSTALLDIR:
                        sMsg = command.ToString();
                        break;

                    default:
                        return bRetVal;
                }

                // With a null arrayParams this loop throws, and the catch returns false while sMsg
                // already holds the bare command name. A null element appends nothing after its
                // delimiter.
                foreach (string sParam in arrayParams)
                {
                    sMsg += CMD_STR_DELIMITER;
                    sMsg += sParam;
                }
                bRetVal = true;
            }
            catch (Exception)
            {
            }

            return bRetVal;
        }

        /// <summary>
        /// Empty pieces are dropped, so later fields shift left: "1{|}{|}x" gives {"1","x"}.
        /// Returns false with an empty list when nothing remains, as for "" or "{|}". A null sMsg
        /// throws instead of returning false.
        /// </summary>
        public static Boolean Decode(string sMsg, out List<string> listParams)
        {
            Boolean bRetVal = false;
            listParams = new List<string>();

            listParams.Clear();

            string[] saParams = sMsg.Split(new string[] { CMD_STR_DELIMITER }, StringSplitOptions.RemoveEmptyEntries);
            if (saParams.Length > 0)
            {
                listParams.AddRange(saParams);
                bRetVal = true;
            }

            return bRetVal;
        }
    }
}
