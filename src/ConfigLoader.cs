/*
 * Loads and saves the list of Double entries in .\config.xml. ReadConfig streams the file: each dl
 * element opens a Double, each serial or socket element builds a SerialLink or EthernetLink, and
 * each closing soft, basic or reserve element stores the latest link in that slot. WriteConfig
 * writes the same layout back, and WriteInt picks the child element from the link's runtime type.
 * A file written by WriteConfig can therefore be read again by ReadConfig.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using SwitchRME.Link;

namespace SwitchRME
{
	/// <summary>
	/// Summary description for ConfigLoader.
	/// </summary>
	internal class ConfigLoader	// static класс
	{
		public static Double[] ReadConfig()
		{
			// If a later element fails to parse, entries added before it stay in the result.
			List<Double> doubleLinks = new List<Double>();
			XmlTextReader reader = null;
			EthernetConfig ethCfg = default(EthernetConfig);
			STFConfig stfCfg = default(STFConfig);
			try
			{
				reader = new XmlTextReader(".\\config.xml");
				// With a null resolver, DTDs or entities that the file references are not fetched.
				reader.XmlResolver = null;
				Double doubleLink = null;
				// Holds the most recent serial or socket link until the enclosing soft, basic or
				// reserve element closes and stores it. It is cleared only when the dl element
				// closes.
				Link.Link link = null;

				while (reader.Read())
					if (reader.NodeType == XmlNodeType.Element)
					{
						if (reader.Name == "config")
						{
							string passHash = reader.GetAttribute("passHash");
							AppModel.Instance.passHash = passHash ?? "";
						}
						else if (reader.Name == "dl")
						{
							doubleLink = new Double();
							doubleLink.label = reader.GetAttribute("label");
							// A missing or non-numeric startMode throws. The empty catch swallows
							// the exception, which ends the load at that point.
							doubleLink.startMode = int.Parse(reader.GetAttribute("startMode"));
						}
						else if (reader.Name == "socket")
						{
							ethCfg.tcpipConfig.host = reader.GetAttribute("ip");
							ethCfg.tcpipConfig.port = ushort.Parse(reader.GetAttribute("sockPort"));
							// Convert.ToBoolean accepts the True/False text that WriteInt produces
							// with bool.ToString, and a missing attribute gives false.
							ethCfg.atswpEnable = Convert.ToBoolean(reader.GetAttribute("atswpEnable"));
							ethCfg.selfId = reader.GetAttribute("selfId");
							ethCfg.modemId = reader.GetAttribute("modemId");
							ethCfg.socketRole = reader.GetAttribute("role");

							link = new EthernetLink(ethCfg);
						}
						else if (reader.Name == "serial")
						{
							stfCfg.serialConfig.port = reader.GetAttribute("portName");
							stfCfg.serialConfig.baudrate = int.Parse(reader.GetAttribute("baudrate"));
							stfCfg.serialConfig.dataBits = byte.Parse(reader.GetAttribute("dataBits"));
							stfCfg.serialConfig.parity = byte.Parse(reader.GetAttribute("parity"));
							stfCfg.serialConfig.stopBits = byte.Parse(reader.GetAttribute("stopBits"));
							stfCfg.serialConfig.handshake = byte.Parse(reader.GetAttribute("handshake"));
							stfCfg.phoneNumber = reader.GetAttribute("phone");
							// Only the first character of dialing is kept, and WriteInt writes
							// that char back as a one-character string. An empty value throws
							// here, which ends the load.
							stfCfg.tonalPulse = reader.GetAttribute("dialing")[0];
							stfCfg.noDataTimeout = int.Parse(reader.GetAttribute("noDataTimeout"));

							link = new SerialLink(stfCfg);
						}
					}
					else if (reader.NodeType == XmlNodeType.EndElement)
					{
						if (reader.Name == "dl")
						{
							// Closing dl commits the entry and clears both cursors, so the next dl
							// starts without a carried-over link.
							doubleLinks.Add(doubleLink);
							doubleLink = null;
							link = null;
						}
						else if (reader.Name == "soft")
							doubleLink.SoftLink = link;
						else if (reader.Name == "basic")
							doubleLink.ModemBLink = link;
						else if (reader.Name == "reserve")
							doubleLink.ModemRLink = link;

					}
			}
			catch
			{
			}
			finally 
			{
				if (reader != null) 
					reader.Close();
			}

			// Returns whatever was collected before any failure, so a missing or unreadable file
			// yields an empty array.
			return doubleLinks.ToArray();
		}

		public static void WriteConfig( Double[] doubleLinks )
		{
			// Overwrites the file at the same relative path that ReadConfig uses, so both resolve
			// it against the current directory.
			using ( XmlTextWriter writer = new XmlTextWriter( ".\\config.xml", Encoding.UTF8 ) )
			{
				writer.WriteStartDocument();
				writer.WriteWhitespace("\r\n");
				writer.WriteStartElement("config");
				writer.WriteAttributeString("passHash", AppModel.Instance.passHash);
				foreach ( Double doubleLink in doubleLinks )
				{
					writer.WriteWhitespace( "\r\n  " );
					writer.WriteStartElement( "dl" );
					writer.WriteAttributeString( "label", doubleLink.label );
					writer.WriteAttributeString( "startMode", doubleLink.startMode.ToString() );

					writer.WriteWhitespace( "\r\n    " );
					writer.WriteStartElement( "soft" );
					writer.WriteWhitespace( "\r\n      " );
					// Each slot is written as a wrapper element with one serial or socket child. A
					// null link throws in WriteInt, and with no catch here the exception reaches
					// the caller after the using block disposes the writer.
					WriteInt( writer, doubleLink.SoftLink );	
					writer.WriteWhitespace( "\r\n    " );
					writer.WriteEndElement();		
			  
					writer.WriteWhitespace( "\r\n    " );
					writer.WriteStartElement( "basic" );
					writer.WriteWhitespace( "\r\n      " );
					WriteInt( writer, doubleLink.ModemBLink );	
					writer.WriteWhitespace( "\r\n    " );
					writer.WriteEndElement();

					writer.WriteWhitespace( "\r\n    " );
					writer.WriteStartElement( "reserve" );
					writer.WriteWhitespace( "\r\n      " );
					WriteInt( writer, doubleLink.ModemRLink );	
					writer.WriteWhitespace( "\r\n    " );
					writer.WriteEndElement();

					writer.WriteWhitespace( "\r\n  " );
					writer.WriteEndElement();	// dl
				}
				writer.WriteWhitespace( "\r\n" );
				writer.WriteEndElement();		// config
				writer.WriteEndDocument();
				writer.Flush();
				writer.Close();
			}
		}

		/// <summary>
		/// Chooses the child element by the simple name of the link's runtime type. A link of any
		/// other type leaves the wrapper element empty.
		/// </summary>
		private static string[] WriteInt( XmlTextWriter writer, Link.Link link )
		{
			string[] unknownClasses = null;

			Type linkType = link.GetType();
			if ( linkType.Name.Equals( "SerialLink" ) )
			{
				var stfConfig = (link as SerialLink).StfCfg;
				writer.WriteStartElement( "serial" );
				writer.WriteAttributeString( "portName", stfConfig.serialConfig.port );
				writer.WriteAttributeString( "baudrate", stfConfig.serialConfig.baudrate.ToString() );
				writer.WriteAttributeString( "dataBits", stfConfig.serialConfig.dataBits.ToString() );
				writer.WriteAttributeString( "parity", stfConfig.serialConfig.parity.ToString() );
				writer.WriteAttributeString( "stopBits", stfConfig.serialConfig.stopBits.ToString() );
				writer.WriteAttributeString( "handshake", stfConfig.serialConfig.handshake.ToString() );
				writer.WriteAttributeString( "phone", stfConfig.phoneNumber );
				writer.WriteAttributeString( "dialing", stfConfig.tonalPulse.ToString() );
				writer.WriteAttributeString( "noDataTimeout", stfConfig.noDataTimeout.ToString() );
				writer.WriteEndElement();
			}
			else if ( linkType.Name.Equals( "EthernetLink" ) )
			{
				var ethConfig = ( link as EthernetLink ).EthCfg;
				writer.WriteStartElement( "socket" );
				writer.WriteAttributeString( "role", ethConfig.socketRole );
				writer.WriteAttributeString( "ip", ethConfig.tcpipConfig.host );
				writer.WriteAttributeString( "sockPort", ethConfig.tcpipConfig.port.ToString() );
				writer.WriteAttributeString("atswpEnable", ethConfig.atswpEnable.ToString());
				writer.WriteAttributeString( "selfId", ethConfig.selfId );
				writer.WriteAttributeString( "modemId", ethConfig.modemId );
				writer.WriteEndElement();
			}
			
			return unknownClasses;
		}
	}
}
