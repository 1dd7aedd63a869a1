/*
 * Connects to a 1C SOAP web service without a prebuilt client by generating one at run time.
 * Initialize downloads the WSDL from the configured path and turns it into a SOAP 1.2 client proxy
 * with ServiceDescriptionImporter. It compiles that proxy in memory and creates the proxy class
 * named by the options. It then looks up the configured method on that class. All of this is kept
 * in static fields, so Initialize must finish before SendStringToWebService is called. Calling
 * Initialize again replaces that state. SaveProxyClassToFile writes out the C# source of the same
 * generated code.
 */
using System;
using System.Net;
using System.Xml;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Calculation.Service;
using Calculation.Database;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace C1.Plugin
{
    public class WebService1CProvider
    {
        /// <summary>
        /// Replaced in Initialize by the namespace plus the configured service name; this initial
        /// value is only seen before Initialize runs.
        /// </summary>
        private static string
        WebServiceClass = "Alneza.C1Plugin.WebService";// Имя класса веб сервиса. 


        private static string
        NameSpaceForProxyClass = "Alneza.C1Plugin";// Пространство имен для прокси класса.


        /// <summary>
        /// CallWSMethod treats null here as "Initialize has not compiled the proxy yet".
        /// </summary>
        private static CompilerResults
        compilerResults = null; // Результаты компиляции прокси класса.


        // Объект класса прокси - класса для взаимодействия с веб сервисом 1С.
        // Объект WebServiceProxyObject нужно будет привести к типу WebSrv приведением.
        private static SoapHttpClientProtocol
        WEBServiceProxyObject = null;

        // Описание веб сервиса.
        private static ServiceDescription
        serviceDescription = null;

        /// <summary>
        /// Kept only between calls to Initialize; no other method reads it.
        /// </summary>
        private static ServiceDescriptionImporter serviceDescriptionImporter = null;
        // Провайдер компилятора языка..
        private static CodeDomProvider
        provider = null;

        /// <summary>
        /// The same credentials are used for the WSDL download and set on the proxy, so both
        /// requests authenticate alike.
        /// </summary>
        private static NetworkCredential
        networkCredential = null;
        // Информация о методе  1С.
        private static MethodInfo
        MethodInfoWebService = null;

        /// <summary>
        /// Assigned before import and compilation, and kept so SaveProxyClassToFile can regenerate
        /// source from it later.
        /// </summary>
        private static CodeCompileUnit compileUnit = null;

        /// <summary>
        /// Returns true once the proxy and method are ready. A failure at any step (download,
        /// import warnings, compile errors, missing class or method) throws instead. False comes
        /// back only when no response object was obtained.
        /// </summary>
        public static bool Initialize()
        {
            // Параметры веб сервера
            LogManager.Add("WebServicePath " + C1Plugin.Instance.Options.WebServicePath, true);
            LogManager.Add("WebUserName " + C1Plugin.Instance.Options.WebUserName, true);
            LogManager.Add("WebUserPassword ***", true);
            LogManager.Add("WebServiceName " + C1Plugin.Instance.Options.WebServiceName, true);
            HttpWebRequest
            wr = (HttpWebRequest)WebRequest.Create(C1Plugin.Instance.Options.WebServicePath);
            // An empty user name switches to the process's default credentials.
            if (C1Plugin.Instance.Options.WebUserName == "")
                networkCredential = (NetworkCredential)CredentialCache.DefaultCredentials;
            else
                networkCredential =
           new NetworkCredential(C1Plugin.Instance.Options.WebUserName, C1Plugin.Instance.Options.WebUserPassword);
            wr.Credentials = networkCredential;
            wr.MaximumAutomaticRedirections = 4;
            wr.MaximumResponseHeadersLength = 4;

            if (C1Plugin.Instance.Options.IgnoreSSL)
            {
                LogManager.Add("IgnoreSSL", true);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback
                    (
                       delegate { return true; }
                    );
            }

            // With a service name of "WS" this yields "Alneza.C1Plugin.WS". It must match the
            // class the importer generates from the WSDL, or the check after CreateInstance
            // throws.
            WebServiceClass = NameSpaceForProxyClass + "." + C1Plugin.Instance.Options.WebServiceName;

            HttpWebResponse
            wrp = null;
            try
            {
                 wrp = (HttpWebResponse)wr.GetResponse();
            }
            catch (WebException exc)
            {
                // The WebException is wrapped in a plain Exception with its full text, so callers
                // catch Exception rather than WebException.
                throw new Exception("WebService1CProvider.Initialize(): " + exc.ToString());
            }

            if (wrp != null)
            {
                try
                {
                    // Прочитаем все данные:
                    Stream
                    Strm = wrp.GetResponseStream();
                    // Создаем читателя данных.
                    StreamReader sr = new StreamReader(Strm, Encoding.UTF8);
                    serviceDescription = ServiceDescription.Read(sr);

                    sr.Close();
                }
                finally
                {
                    // The response is closed in finally so it is released even when the WSDL
                    // cannot be parsed.
                    wrp.Close();
                }

                //*************************************************************************************
                // Code Generate part.
                //*************************************************************************************
                CodeNamespace codeNameSpace = new CodeNamespace(NameSpaceForProxyClass);
                compileUnit = new CodeCompileUnit();
                compileUnit.Namespaces.Add(codeNameSpace);

                // Create a service description importer.
                serviceDescriptionImporter = new ServiceDescriptionImporter();
                // Selects the SOAP 1.2 binding of the WSDL for the generated client.
                serviceDescriptionImporter.ProtocolName = "Soap12";

                // Add the WSDL document contents.
                serviceDescriptionImporter.AddServiceDescription(serviceDescription, null, null);

                // Import the WSDL service description to a Code DOM object model.
                serviceDescriptionImporter.Style = ServiceDescriptionImportStyle.Client;

                // Makes generated data types expose properties rather than public fields.
                serviceDescriptionImporter.CodeGenerationOptions =
                    System.Xml.Serialization.CodeGenerationOptions.GenerateProperties;

                // Generate the Code. 
                ServiceDescriptionImportWarnings
                serviceDescriptionImportWarning =//Errors are stored in the warnings package in case of a failed import
                    serviceDescriptionImporter.Import(codeNameSpace, compileUnit); 

                // Warning may come if the serviceDescription do not contains
                // the Soap port type.
                // We have to set the Soap protocol explicitly.
                if (serviceDescriptionImportWarning != 0)
                {
                    // Any non-zero warning flag, not just a specific one, aborts initialization.
                    throw new Exception(serviceDescriptionImportWarning.ToString());
                }

                // Set only here, after a clean import; SaveProxyClassToFile needs Initialize to
                // have got this far.
                provider = CodeDomProvider.CreateProvider("CSharp");

                CompilerParameters compilerParameters = new CompilerParameters();
                // The assembly is loaded into the process and no file is kept, so CompiledAssembly
                // is the only handle to the proxy type.
                compilerParameters.GenerateInMemory = true;
                //Compile the Codes.
                compilerResults = provider.CompileAssemblyFromDom(compilerParameters, compileUnit);
                // Check For Errors.
                if (compilerResults.Errors.HasErrors)
                {
                    StringBuilder errors = new StringBuilder();
                    foreach (CompilerError error in compilerResults.Errors)
                        errors.AppendLine(error.ToString());
                    // All compiler errors are joined one per line into a single exception message.
                    throw new Exception(errors.ToString());
                }

                // CreateInstance needs the full type name; the `as` cast gives null if the type is
                // absent or is not a SoapHttpClientProtocol.
                WEBServiceProxyObject =//CompiledAssembly - the executable code
                    compilerResults.CompiledAssembly.CreateInstance(WebServiceClass) as SoapHttpClientProtocol;
                
                if (WEBServiceProxyObject == null)
                {
                    throw new Exception("WebService1CProvider.Initialize: прокси класс " + WebServiceClass + " не найден.");
                }
                WEBServiceProxyObject.Credentials =
                networkCredential;
                
                // Тайм - аут. 3 часа.
                WEBServiceProxyObject.Timeout = 3 * 60 * 60 * 1000;

                // Получим метод веб сервиса. 
                string MethodName = C1Plugin.Instance.Options.WebServiceMethodName;

                // Формируем имя типа класса прокси через результаты компиляции.

                Type tp = compilerResults.CompiledAssembly.GetType(WebServiceClass);
                
                // GetMethod looks up by name only. It returns null when the name is missing and
                // throws if the method is overloaded. The method found must take two strings and
                // return a string to match the Invoke call in CallWSMethod.
                MethodInfoWebService = tp.GetMethod(MethodName);

                if (MethodInfoWebService == null)
                {
                    throw new Exception("Метод веб сервиса " + MethodName + " не найден.");
                }

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Public entry point; all the work and the readiness checks are in CallWSMethod.
        /// </summary>
        public static string SendStringToWebService(string name, string str)
        {
            return CallWSMethod(name, str);
        }

        /// <summary>
        /// Checks run in order: compiled, compiled without errors, proxy created. Then the
        /// configured method is invoked with name and str as its two arguments.
        /// </summary>
        private static string CallWSMethod(string name, string str)
        {
            if (compilerResults == null)
            {
                throw new Exception("WebService1CProvider.CallWSMethod: прокси класс веб-клиента 1С не скомпилирован. Вызовите Initialize().");
            }
            if (compilerResults.Errors.HasErrors)
            {
                throw new Exception("WebService1CProvider.CallWSMethod: прокси класс веб-клиента 1С был скомпилирован с ошибками.");
            }

            if (WEBServiceProxyObject == null)
            {
                throw new Exception("WebService1CProvider.CallWSMethod: объект прокси класса веб клиента не инициализирован. Возможно была ошибка компиляции прокси класса веб-клиента 1С.");
            }

            string return_value = "";
            try
            {
                // The result is cast to string, so a null reply from the service is returned as
                // null, not as the empty default.
                return_value =
                    (string)MethodInfoWebService.Invoke(WEBServiceProxyObject, new Object[] { name, str });
            }
            catch (WebException)
            {
                throw;
            }

            return
            return_value;
        }

        /// <summary>
        /// Overwrites the target file with the proxy's C# source, indented by four spaces, and
        /// returns true on success.
        /// </summary>
        public static bool SaveProxyClassToFile(string PathToFile)
        {
            if (provider == null)
            {
                throw new Exception("WebService1CProvider.SaveProxyClaasToFile: provider == null");
            }
            if (compileUnit == null)
            {
                throw new Exception("WebService1CProvider.SaveProxyClaasToFile: compileUnit == null");
            }
            // The false argument makes StreamWriter replace any existing file instead of
            // appending.
            IndentedTextWriter itw = new System.CodeDom.Compiler.IndentedTextWriter(new StreamWriter(PathToFile, false), "    ");
            provider.GenerateCodeFromCompileUnit(compileUnit, itw, new CodeGeneratorOptions());            
            itw.Close();

            return true;
        }
    }
}
