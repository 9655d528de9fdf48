// A stand-in for the AutoCAD host's .NET API (Autodesk.AutoCAD.ApplicationServices), not AutoCAD
// itself. SendStringToExecute only queues its string; nothing here runs it.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        private static readonly AcadMenuGroups menuGroups = new AcadMenuGroups();
        private static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static readonly DocumentCollection documents = new DocumentCollection();

        /// <summary>
        /// The loaded menu groups, as an AcadMenuGroups.
        /// </summary>
        public static object MenuGroups
        {
            get { return menuGroups; }
        }

        public static DocumentCollection DocumentManager
        {
            get { return documents; }
        }

        public static object GetSystemVariable(string name)
        {
            return variables[name];
        }

        public static void SetSystemVariable(string name, object value)
        {
            variables[name] = value;
        }
    }

    public class DocumentCollection
    {
        private readonly Document active = new Document();

        public Document MdiActiveDocument
        {
            get { return active; }
        }
    }

    public class Document
    {
        private readonly List<string> queued = new List<string>();

        /// <summary>
        /// Every string queued by SendStringToExecute, oldest first, for the host to read.
        /// </summary>
        public List<string> Queued
        {
            get { return queued; }
        }

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            queued.Add(command);
        }
    }
}
