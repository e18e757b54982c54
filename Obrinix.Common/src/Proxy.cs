/*
 * Immutable proxy settings: address, port, user name and password, all strings. The default
 * constructor leaves every value null, and GetIEProxy fills name and password with empty strings.
 */
namespace Obrinix.Common
{
    public class Proxy
    {

        public Proxy()
        {
            this.Address = null;
            this.Port = null;
            this.Name = null;
            this.Password = null;
        }

        public Proxy(string address, string port, string name, string password)
        {
            this.Address = address;
            this.Port = port;
            this.Name = name;
            this.Password = password;
        }

        public string Address { get;private set; }

        public string Port { get; private set; }

        public string Name { get; private set; }

        public string Password { get; private set; }
    }
}
