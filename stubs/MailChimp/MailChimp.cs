// Stand-in for MailChimp.Net (the newsletter service's API client). Nothing is sent: a member added to
// a list is appended to newsletter.txt in the app's data folder. As the service does, it refuses an
// e-mail address that is empty or not of the form name@domain.tld.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MailChimp.Net.Interfaces;
using MailChimp.Net.Models;

namespace MailChimp.Net.Models
{
    public enum Status
    {
        Subscribed,
        Unsubscribed
    }

    public class MemberTag
    {
        public string Name { get; set; }
    }

    public class Member
    {
        public string EmailAddress { get; set; }
        public Status StatusIfNew { get; set; }
        public Dictionary<string, object> MergeFields { get; } = new Dictionary<string, object>();
        public List<MemberTag> Tags { get; } = new List<MemberTag>();
    }
}

namespace MailChimp.Net.Interfaces
{
    public interface IMemberLogic
    {
        Task<Member> AddOrUpdateAsync(string listId, Member member);
    }

    public interface IMailChimpManager
    {
        IMemberLogic Members { get; }
    }
}

namespace MailChimp.Net
{
    public class MailChimpManager : IMailChimpManager, IMemberLogic
    {
        public MailChimpManager(string apiKey)
        {
        }

        public IMemberLogic Members => this;

        public Task<Member> AddOrUpdateAsync(string listId, Member member)
        {
            if (member.EmailAddress == null || !Regex.IsMatch(member.EmailAddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                throw new Exception("Invalid Resource: please provide a valid email address.");
            Directory.CreateDirectory(Host.Phone.DataFolder);
            File.AppendAllText(Path.Combine(Host.Phone.DataFolder, "newsletter.txt"),
                listId + "\t" + member.EmailAddress + "\t" + string.Join(",", member.MergeFields.Values) + "\t" + string.Join(",", member.Tags.ConvertAll(t => t.Name)) + Environment.NewLine);
            return Task.FromResult(member);
        }
    }
}
