/*
 * Shows an IP address: setting IP stores it and writes its text form to addressLabel.
 */
using UnityEngine;

using System.Net;

public class GUIElement_NetAddress : GUIElement_Base {
	public UILabel addressLabel;
	
	private IPAddress m_addr;
	public IPAddress IP
	{
		set 
		{
			m_addr = value;
			addressLabel.text = m_addr.ToString();
		}
		get
		{ return m_addr; }
	}
}
