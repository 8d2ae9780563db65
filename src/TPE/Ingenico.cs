/*
 * Drives a card payment terminal over a serial line with a control-character handshake.
 * InitSerialPort must run first. SendTransaction then opens the port and sends ENQ, a framed
 * amount and EOT. On success it leaves the port open with DataReceived subscribed, and
 * ValidTransaction relies on that to wait for the terminal's ENQ, answer ACK and read the result.
 * The methods share the static WaitForTPE flag, which each wait raises and spins on and
 * DataReceived clears, and TpeReponse, the last non-ACK reply.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;

namespace _cyneVo.TPE
{
    public static class Ingenico
    {
        /// <summary>
        /// Shared by every method, and null until InitSerialPort runs.
        /// </summary>
        private static SerialPort SerialPort;
        /// <summary>
        /// ASCII control characters that frame the exchange; ETX also enters the LRC.
        /// </summary>
        private static char A_STX = (char)02;
        private static char A_ETX = (char)03;
        private static char A_EOT = (char)04;
        private static char A_ENQ = (char)05;
        private static char A_ACK = (char)06;

        /// <summary>
        /// Set true before each wait, and DataReceived or a timeout sets it false to end the spin
        /// loop.
        /// </summary>
        public static bool WaitForTPE = true;
        /// <summary>
        /// Holds the last reply that was not a lone ACK, and keeps that value across calls until
        /// DataReceived overwrites it.
        /// </summary>
        private static string TpeReponse = string.Empty;

        public static void InitSerialPort(string port)
        {
            // 9600 baud, even parity, 7 data bits and one stop bit; the port is created here but
            // not opened.
            SerialPort = new SerialPort(port, 9600, Parity.Even, 7, StopBits.One);
            // Mono's SerialPort never raises DataReceived: there a thread polls the port instead.
            if (Type.GetType("Mono.Runtime") != null && Poller == null)
            {
                Poller = new Thread(PollSerialPort) { IsBackground = true };
                Poller.Start();
            }
        }

        private static Thread Poller;

        private static void PollSerialPort()
        {
            while (true)
            {
                // The field is copied on each pass, so a port that InitSerialPort swaps in is
                // picked up on the next iteration.
                SerialPort port = SerialPort;
                try
                {
                    if (port.IsOpen && port.BytesToRead > 0)
                    {
                        // The handler receives null event args here and is called whether or not
                        // it is subscribed; after a read the loop skips the 10 ms sleep.
                        DataReceived(port, null);
                        continue;
                    }
                }
                catch (InvalidOperationException)
                {
                    // The port was closed while it was polled.
                }
                Thread.Sleep(10);
            }
        }

        public static bool SendTransaction(decimal montant)
        {
            try
            {
                SerialPort.ReadTimeout = 1000;
                SerialPort.WriteTimeout = 1000;
                // The handler stays attached on success so ValidTransaction can receive replies,
                // and each failure path detaches it.
                SerialPort.DataReceived += DataReceived;
                Stopwatch stopWatch = new Stopwatch();

                WaitForTPE = true;
                Log5NetLocal.log.Info("[TPE] SendTransaction début");
                #region OPEN PORT
                try
                {
                    if (!SerialPort.IsOpen)
                        SerialPort.Open();

                    Log5NetLocal.log.Info("[TPE] Port ouvert");
                }
                catch (Exception ex)
                {
                    Log5NetLocal.log.Error("[TPE] : erreur ouverture du port, " + ex);
                    SerialPort.DataReceived -= DataReceived;
                    return false;
                }
                #endregion
                #region WAKE UP
                try
                {
                    //envoi de ENQ
                    SerialPort.Write(A_ENQ.ToString());
                    Log5NetLocal.log.Info("[TPE] ENQ envoyé");
                    stopWatch.Start();
                    // Busy-waits until any reply clears the flag; the handler's 500 ms pause
                    // counts against this 1000 ms limit.
                    while (WaitForTPE)
                    {
                        if (stopWatch.ElapsedMilliseconds > 1000)
                        {
                            WaitForTPE = false;
                            SerialPort.DataReceived -= DataReceived;
                            SerialPort.Close();
                            Log5NetLocal.log.Error("[TPE] : le TPE ne répond plus");
                            stopWatch.Stop();
                            return false;
                        }
                    }
                    // penser à reinitialiser le timer !
                    stopWatch.Reset();
                }
                catch (Exception ee)
                {
                    Log5NetLocal.log.Error("[réveil TPE] : " + ee);
                    // The rethrow reaches the outer handler, which logs, closes the port and
                    // returns false.
                    throw ee;
                }
                #endregion
                #region AMOUNT
                try
                {
                    // The amount is in cents, truncated and zero-padded to 8 digits: 12.345 gives
                    // 1234 and then "00001234". Larger values are not cut, and a value too big for
                    // int throws an OverflowException that ends in false.
                    string amount = ((int)(montant * 100)).ToString().PadLeft(8, '0');
                    string dataSend = "01" + amount + "0109780000000000";
                    int lrc = CalculLRC(dataSend);

                    // The frame is STX, body, ETX, then the LRC character, and STX stays outside
                    // the checksum.
                    SerialPort.Write(A_STX + dataSend + A_ETX + ((char)lrc).ToString());
                    Log5NetLocal.log.Info("[TPE] Montant envoyé: " + A_STX + dataSend + A_ETX + ((char)lrc).ToString());

                    WaitForTPE = true;
                    stopWatch.Start();
                    while (WaitForTPE)
                    {
                        if (stopWatch.ElapsedMilliseconds > 1000)
                        {
                            WaitForTPE = false;
                            SerialPort.DataReceived -= DataReceived;
                            SerialPort.Close();
                            Log5NetLocal.log.Error("[TPE] : le TPE ne répond plus");
                            stopWatch.Stop();
                            return false;
                        }
                    }
                    // penser à reinitialiser le timer !
                    stopWatch.Reset();
                }
                catch (Exception ee)
                {
                    Log5NetLocal.log.Error("[envoi montant TPE] : " + ee);
                    throw ee;
                }
                #endregion
                #region EOT
                try
                {
                    // No reply is awaited after EOT, and the port stays open for ValidTransaction.
                    SerialPort.Write(A_EOT.ToString());
                    Log5NetLocal.log.Info("[TPE] : envoi EOT  OK ");
                    WaitForTPE = true;
                }
                catch (Exception ex)
                {
                    Log5NetLocal.log.Error("[TPE] : erreur envoi EOT :" + ex);
                    SerialPort.DataReceived -= DataReceived;
                    SerialPort.Close();
                    return false;
                }
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                Log5NetLocal.log.Error("[ERREUR TPE] : " + ex);
                SerialPort.Close();
                SerialPort.DataReceived -= DataReceived;
                return false;
            }
        }

        /// <summary>
        /// Call only after SendTransaction returned true, because this method opens the port if
        /// needed but does not subscribe DataReceived. It waits up to 61 s for ENQ, answers ACK,
        /// waits up to 1 s for the result, then closes the port and parses it.
        /// </summary>
        public static bool ValidTransaction()
        {
            Stopwatch stopWatch = new Stopwatch();
            WaitForTPE = true;

            if (!SerialPort.IsOpen)
                SerialPort.Open();

            stopWatch.Start();
            while (WaitForTPE)
            {
                if (stopWatch.ElapsedMilliseconds > 61000)
                {
                    WaitForTPE = false;
                    SerialPort.DataReceived -= DataReceived;
                    SerialPort.Close();
                    Log5NetLocal.log.Error("[retour TPE] : paiement non confirmé");
                    stopWatch.Stop();
                    return false;
                }
            }
            // penser à reinitialiser le timer !
            stopWatch.Reset();

            // The reply must be exactly one ENQ character, and anything else read in the same 500
            // ms window fails.
            if (TpeReponse != A_ENQ.ToString())
            {
                Log5NetLocal.log.Error("[retour TPE] : KO retour= " + TpeReponse + " (attendu ENQ)");
                SerialPort.DataReceived -= DataReceived;
                SerialPort.Close();
                return false;
            }
            else
            {
                #region ACK
                // The flag is raised before the write, so a fast reply cannot clear it first and
                // then be missed until the timeout.
                WaitForTPE = true;
                SerialPort.Write(A_ACK.ToString());
                Log5NetLocal.log.Info("[TPE] ACK envoyé");

                stopWatch.Start();
                while (WaitForTPE)
                {
                    if (stopWatch.ElapsedMilliseconds > 1000)
                    {
                        WaitForTPE = false;
                        SerialPort.DataReceived -= DataReceived;
                        SerialPort.Close();
                        Log5NetLocal.log.Error("[TPE] : le TPE ne répond plus");
                        stopWatch.Stop();
                        return false;
                    }
                }
                // penser à reinitialiser le timer !
                stopWatch.Reset();

                #endregion

                #region LECTURE REPONSE

                try
                {
                    SerialPort.Close();
                    SerialPort.DataReceived -= DataReceived;

                    // Expected layout: [0] STX, [1..2] numCaisse, [3] status, [4..11] amount. A
                    // reply shorter than 12 characters throws and is caught below as a failure.
                    char STX = TpeReponse[0];
                    string numCaisse = TpeReponse.Substring(1, 2);
                    char stat = TpeReponse[3];
                    string montant = TpeReponse.Substring(4, 8);

                    // Success needs only a leading STX and status '0'; the amount is logged but
                    // not compared with what was sent.
                    if (STX == A_STX && stat == '0')
                    {
                        Log5NetLocal.log.Info("[reponse TPE] numeroCaisse: " + numCaisse);
                        Log5NetLocal.log.Info("[reponse TPE] stat: " + stat);
                        Log5NetLocal.log.Info("[reponse TPE] montant: " + montant);
                        Log5NetLocal.log.Info("[reponse TPE] : Transaction OK");
                        return true;
                    }
                    else
                    {
                        Log5NetLocal.log.Info("[reponse TPE] : Transaction non aboutie");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Log5NetLocal.log.Error("[reponse TPE] : " + ex);
                    SerialPort.DataReceived -= DataReceived;
                    SerialPort.Close();
                    return false;
                }

                #endregion
            }
        }

        /// <summary>
        /// XORs every character of the body and then ETX: for "AB", 0x41 ^ 0x42 = 0x03, and ^ ETX
        /// (0x03) gives 0.
        /// </summary>
        public static int CalculLRC(string dataSend)
        {
            int LRC = 00;
            int Code = 00;
            for (int i = 0; i < dataSend.Length; i++)
            {
                Code = dataSend[i];
                LRC ^= Code;
            }
            LRC ^= A_ETX;
            return LRC;
        }

        public static void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The pause lets more of the reply arrive before ReadExisting takes everything
                // buffered.
                Thread.Sleep(500);
                Log5NetLocal.log.Info("[retour TPE] : le TPE a répondu");
                SerialPort com = (SerialPort)sender;

                string reponse = com.ReadExisting();
                Log5NetLocal.log.Info("[TPE] réponse lue :" + reponse);
                // A lone ACK leaves TpeReponse untouched, and any other text replaces it; both
                // cases end the current wait.
                if (reponse != A_ACK.ToString())
                    TpeReponse = reponse;
                else
                {
                    Log5NetLocal.log.Info("[retour TPE] : OK");
                }
                WaitForTPE = false;
            }
            catch (Exception ex)
            {
                // Errors are only logged and WaitForTPE stays true, so the waiting method runs on
                // to its timeout.
                Log5NetLocal.log.Error("[retour TPE] : erreur lecture:" + ex);
            }
        }

    }
}
