// Stand-in for the phone's network: without one, the app's web requests fail to connect, as on a phone.
// It is the process's default web proxy: requests go direct while there is a network, else to a closed port.
using System;
using System.Net;

namespace AndroidStandIn
{
	internal sealed class PhoneNetwork : IWebProxy
	{
		static readonly Uri Nowhere = new Uri("http://127.0.0.1:1/");

		public ICredentials Credentials { get; set; }

		public Uri GetProxy(Uri destination)
		{
			return Nowhere;
		}

		public bool IsBypassed(Uri host)
		{
			return Phone.Network != "none";
		}
	}
}
