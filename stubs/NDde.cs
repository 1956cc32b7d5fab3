// Plain stand-in for NDde (not served) and the conversation with Acrobat's DDE server, a host program that this
// system lacks (no DDE here): connecting opens the conversation and each executed command is written to Trace.
using System;
using System.Diagnostics;

namespace NDde
{
    public class DdeException : Exception
    {
    }
}

namespace NDde.Client
{
    public class DdeClient
    {
        private readonly string service;
        private readonly string topic;

        public DdeClient(string service, string topic)
        {
            this.service = service;
            this.topic = topic;
        }

        public bool IsConnected { get; private set; }

        public void Connect()
        {
            IsConnected = true;
        }

        public void Execute(string command, int timeout)
        {
            Trace.WriteLine("DDE " + service + "|" + topic + ": " + command);
        }
    }
}
