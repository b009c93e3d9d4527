/*
 * Acts as the view model for the main window. It holds the server address and port, which are
 * saved to user settings, a connect/disconnect toggle exposed as a command, and text buffers that
 * the window binds to. Each incoming message is appended raw, then parsed and appended
 * pretty-printed, then handed to the JSON message handler. That handler writes back into the
 * competition and events buffers through callbacks given at construction. The three message-type
 * flags are sent to the server whenever one changes and again right after connecting.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LanroZo.Json;
using Newtonsoft.Json.Linq;

namespace LanroZo
{
    class AppController : INotifyPropertyChanged
    {
        /// <summary>
        /// The button caption doubles as the connection state: Connect_Execute compares
        /// ConnectAction against this text to choose between connecting and disconnecting.
        /// </summary>
        const string txtConnect = "Connect";
        const string txtDisconnect = "Disconnect";

        // window class reference
        public MainWindow Window { get; private set; }

        // support JSON classes
        JsonMessages MessageParser { get; set; }

        // tcp client support
        AsyncClient Client { get; set; } = null;

        // properties for binding support
        string connectAction = txtConnect;

        string serverIp = string.Empty;

        int serverPort = 19183;

        string rawBuf = "";
        string jsonBuf = "";
        string compBuf = "";
        string eventsBuf = "";

        bool msgInfo = true;
        bool msgSkaters = true;
        bool msgRaces = true;


        // constructor (map window to controller)
        public AppController(MainWindow window)
        {
            this.Window = window;
            // Setting the DataContext makes the window's bindings resolve against this
            // controller's properties and commands.
            this.Window.DataContext = this;
   
            // get persisted settings
            this.serverIp = Properties.Settings.Default.ServerIp;
            // Saved values are written straight to the fields, so they skip the validation in the
            // ServerIp and ServerPort setters.
            this.serverPort = Properties.Settings.Default.ServerPort;

            // initalize json parser
            MessageParser = new JsonMessages(
                    s => CompBuf += s,
                    s => EventsBuf += s + "\n");

            // setup commands for binding
            CommandsBind();
        }


        // serverIp property
        public string ServerIp
        {
            get
            {
                return serverIp;
            }

            set
            {
                // An address that fails to parse leaves the stored value as it was, yet
                // PropertyChanged still fires, so the bound field is re-read and shows the last
                // valid address again.
                if (IPAddress.TryParse(value, out _))
                {
                    serverIp = value;
                    Properties.Settings.Default.ServerIp = serverIp;
                    Properties.Settings.Default.Save();
                }

                OnPropertyChanged();
            }
        }



        public string ServerPort
        {
            get
            {
                return serverPort.ToString();
            }

            set
            {
                if (int.TryParse(value, out int port))
                {
                    // Only 1 through 65535 are kept; for example "70000" or "0" leave the previous
                    // port in place, while "8080" is stored and saved. Non-numeric text also keeps
                    // the old port, and the change notification still refreshes the view.
                    if (port > 0
                     && port < 65536)
                    {
                        serverPort = port;
                        Properties.Settings.Default.ServerPort = serverPort;
                        Properties.Settings.Default.Save();
                    }
                }

                OnPropertyChanged();
            }
        }



        public bool MsgInfo
        {
            get
            {
                return msgInfo;
            }

            set
            {
                // SetField returns true only on an actual change, so the full option set is sent
                // only then; with no client connected, ClientSend drops the message.
                if (SetField(ref msgInfo, value))
                {
                    ClientSend(MessageParser.MsgOptionsBuild(MsgInfo, MsgSkaters, MsgRaces));
                }
            }
        }


        public bool MsgSkaters
        {
            get
            {
                return msgSkaters;
            }

            set
            {
                if (SetField(ref msgSkaters, value))
                {
                    ClientSend(MessageParser.MsgOptionsBuild(MsgInfo, MsgSkaters, MsgRaces));
                }
            }
        }


        public bool MsgRaces
        {
            get
            {
                return msgRaces;
            }

            set
            {
                if (SetField(ref msgRaces, value))
                {
                    ClientSend(MessageParser.MsgOptionsBuild(MsgInfo, MsgSkaters, MsgRaces));
                }
            }
        }


        public string ConnectAction
        {
            get
            {
                return connectAction;
            }

            set
            {
                SetField(ref connectAction, value);
            }
        }


        public string RawBuf
        {
            get
            {
                return rawBuf;
            }

            set
            {
                SetField(ref rawBuf, value);
            }
        }


        public string JSONBuf
        {
            get
            {
                return jsonBuf;
            }

            set
            {
                SetField(ref jsonBuf, value);
            }
        }


        public string CompBuf
        {
            get
            {
                return compBuf;
            }

            set
            {
                SetField(ref compBuf, value);
            }
        }


        public string EventsBuf
        {
            get
            {
                return eventsBuf;
            }

            set
            {
                SetField(ref eventsBuf, value);
            }
        }



        void BuffersClear()
        {
            // EventsBuf is not cleared here, so the timestamped event log survives both the clear
            // command and a new connection.
            RawBuf = "";
            JSONBuf = "";
            CompBuf = "";
        }



        void ClientConnect()
        {
            BuffersClear();

            // A new client is created on every connect, using the address and port held in the
            // fields at this moment.
            Client = new AsyncClient(serverIp, serverPort);
            Client.ServerConnected += Client_ServerConnected;
            Client.ServerDisconnected += Client_ServerDisconnected;
            Client.MessageReceived += Client_MessageReceived;
            Client.Start();
        }



        void ClientDisconnect()
        {
            // ConnectAction is left unchanged here; only Client_ServerDisconnected sets it back to
            // the connect caption.
            if (Client != null)
            {
                Client.Dispose();
                Client = null;
            }
        }



        void Client_MessageReceived(object sender, string msg)
        {
            // The raw text is appended before parsing, so even invalid input is kept in RawBuf.
            RawBuf += msg + "\n";

            // The catch covers both JObject.Parse and MessageParser.Parse, so an exception thrown
            // while handling a well-formed message is also logged as invalid JSON.
            try
            {
                var input = JObject.Parse(msg);
                JSONBuf += input.ToString() + "\n";
                MessageParser.Parse(input);
            }
            catch
            {
                LogEvent("JSON not valid");
            }
        }



        void Client_ServerDisconnected(object sender)
        {
            LogEvent("Disconnected");
            // Dropping the reference makes later ClientSend calls no-ops until the next connect.
            Client = null;
            ConnectAction = txtConnect;
        }



        void Client_ServerConnected(object sender)
        {
            LogEvent("Connected");
            ConnectAction = txtDisconnect;
            // Sends the options right after connecting, so the server receives the three
            // message-type flags as they currently stand in the window.
            ClientSend(MessageParser.MsgOptionsBuild(MsgInfo, MsgSkaters, MsgRaces));
        }



        void ClientSend(string msg)
        {
            if (Client != null)
            {
                Client.Send(msg);
            }
        }



        void LogEvent(string msg)
        {
            // Produces a bracketed local-time prefix in 24-hour form, year-month-day followed by
            // hours:minutes:seconds.
            string timestamp = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] ";
            EventsBuf += timestamp + msg + "\n";
        }



        // Command items
        public RelayCommand ConnectCommand { get; private set; }
        public RelayCommand BuffersClearCommand { get; private set; }


        // Bind commands to methods
        void CommandsBind()
        {
            ConnectCommand = new RelayCommand(Connect_Execute);
            BuffersClearCommand = new RelayCommand(BuffersClear_Execute);
        }


        // ConnectCommand.Execute method
        void Connect_Execute(object p)
        {
            // The displayed caption selects the action; a connect request with an empty ServerIp,
            // as with the default empty setting, does nothing.
            if (ConnectAction.Equals(txtConnect))
            {
                if (!string.IsNullOrEmpty(ServerIp))
                {
                    ClientConnect();
                }
            }
            else
            {
                ClientDisconnect();
            }
        }


        // BuffersClearCommand.Execute method
        void BuffersClear_Execute(object p)
        {
            BuffersClear();
        }



        // MVVM view model binding support

        // BEGIN: INotifyPropertyChanged implementation

        // PropertyChanged event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // OnPropertyChanged pattern using CallerMemberName attribute
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        // SetField pattern using CallerMemberName attribute
        protected bool SetField<T>(ref T field, T value, [CallerMemberName]string propertyName = null)
        {
            // Uses the type's default equality, so assigning an equal string or bool raises no
            // event and returns false, which the Msg setters rely on to avoid resending options.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        // END: INotifyPropertyChanged implementation
    }
}
