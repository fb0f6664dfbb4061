// Stand-in for the install-info generator, an outside program that no package registry serves.
// Started by FormMain in its own folder with the platform as its one argument, it rewrites
// InstallInfo.xml there: the platform it was given and the version of the framework it runs on.
using System;
using System.Xml;

class InstallInfoGenerator
{
    static void Main(string[] args)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("InstallInfo");
        doc.AppendChild(root);
        root.AppendChild(doc.CreateElement("Platform")).InnerText = args[0];
        root.AppendChild(doc.CreateElement("CurrentTargetFrameworkVersion")).InnerText = Environment.Version.ToString();
        doc.Save("InstallInfo.xml");
    }
}
