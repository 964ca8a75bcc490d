/*
 * Serializable mail data: MailJson keeps separate received and sent Mail lists, and each Mail
 * carries commondId, receiver name, sender name and description.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ALDELIX
{
    [System.Serializable]
    public class MailJson
    {
        //接收邮件
        public List<Mail> receiveMail;
        //发送邮件
        public List<Mail> sendMail;
    }
    [System.Serializable]
    public class Mail
    {
        public string commondId;
        //接收人
        public string receiveName;
        //邮件描述
        public string desc;
        public string sendName;
    }
}
