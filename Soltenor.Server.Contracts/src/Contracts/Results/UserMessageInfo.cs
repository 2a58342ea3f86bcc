/*
 * Data contract bundling one user message with an id, title, text and URL, each sent as a
 * DataMember.
 */
using System;
using System.Runtime.Serialization;


namespace Soltenor.Server.Contracts.Contracts.Results
{
  [DataContract]
  public class UserMessageInfo
  {
    [DataMember]
    public String Id { get; set; }

    /// <summary>
    /// Holds Info, the first severity value, until it is set.
    /// </summary>
    [DataMember]
    public UserMessageSeverity Severity { get; set; }

    [DataMember]
    public String Title { get; set; }

    [DataMember]
    public String Text { get; set; }

    [DataMember]
    public String Url { get; set; }
  }
}
