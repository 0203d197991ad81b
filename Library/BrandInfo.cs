/*
 * Reads the company and product names once from this assembly's attributes and serves them through
 * a single, lazily created instance.
 */
using System;
using System.Reflection;

namespace Ixdalin.Praesideo.LoggingApplication.Library
{
	/// <summary>
	/// The company and product names, read from the assembly's attributes.
	/// </summary>
	public class BrandInfo
	{
		private static BrandInfo instance = null;
		private string companyShort;
		private string productName;

		private BrandInfo()
		{
			Assembly assembly = typeof(BrandInfo).Assembly;
			// If the assembly lacks this attribute the cast yields null and reading Company
			// throws, so the first getInstance call fails.
			companyShort = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))).Company;
			productName = ((AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute))).Product;
		}

		public static BrandInfo getInstance()
		{
			// The first call builds the instance; later calls return that same object.
			if (instance == null)
			{
				instance = new BrandInfo();
			}
			return instance;
		}

		public string CompanyShort
		{
			get { return companyShort; }
		}

		public string ProductName
		{
			get { return productName; }
		}
	}
}
