/*
 * Reads the TokenIssuer configuration section into a list of issuer endpoint records. Create
 * rejects an empty section, collects each direct TokenIssuer child and passes each one to
 * ParseConfigSection to copy its attributes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Pritatro.Common.CustomException;

namespace Pritatro.Security.SamlTokenComponent
{
	public class TokenIssuerInfo
	{
		public string address { get; set; }
		public string binding { get; set; }
		public string bindingConfiguration { get; set; }
		public string authenticationMethod { get; set; }

	}

    public class TokenIssuerConfigSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            // A self-closing section element has empty inner XML; whitespace-only content passes
            // here but is caught by the element count below.
            if (string.IsNullOrEmpty(section.InnerXml))
            {
                throw new CommonException("TokenIssuer configuration section is missing");
            }
            // Only direct children named TokenIssuer with no XML namespace match, and other
            // elements are ignored.
            var configLst = XElement.Parse(section.OuterXml).Elements("TokenIssuer");
            if (configLst.Count() == 0)
            {
                throw new CommonException("TokenIssuer configuration section is missing");
            }
			var maps = new List<TokenIssuerInfo>();
			foreach (var element in configLst)
			{
				var tokenIssuerConfigObj = new TokenIssuerInfo();
				ParseConfigSection(tokenIssuerConfigObj, element);
				maps.Add(tokenIssuerConfigObj);
			}
			return maps;
        }


		private static void ParseConfigSection(TokenIssuerInfo tokenIssuerEndpointObj, XElement element)
        {
			// All four attributes are required: a missing one makes Attribute return null, and
			// reading Value then throws.
			tokenIssuerEndpointObj.address = element.Attribute("address").Value;
			tokenIssuerEndpointObj.binding = element.Attribute("binding").Value;
			tokenIssuerEndpointObj.bindingConfiguration = element.Attribute("bindingConfiguration").Value;
			tokenIssuerEndpointObj.authenticationMethod = element.Attribute("authenticationMethod").Value;

		}
	}
}
