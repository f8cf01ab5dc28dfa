/*
 * Holds a TURN server's URL, username and password, set through the constructor or the properties,
 * and prints all three on separate lines.
 */
using System;

namespace Telecare.VideoCall.BusinessLayer
{
    public class IcelinkTurnServer
    {
        /// <summary>
        /// Leaves all three properties null until they are set.
        /// </summary>
        public IcelinkTurnServer() { }
        public IcelinkTurnServer(String url,  String username,  String password)
        {
            Url = url;
            Username = username;
            Password = password;
        }


        public String Url{get;set;}
        public String Username { get; set; }
        public String Password { get; set; }

        /// <summary>
        /// Null properties concatenate as empty text, so this does not throw on unset values.
        /// </summary>
        public override string ToString()
        {
            var output = "Url: " + Url + Environment.NewLine +
                "Username: " + Username + Environment.NewLine +
                "Password: " + Password;

            return output;
        }
    }
}
