/*
 * Records, for each online issue, whether it has been resolved, with later results overwriting
 * earlier ones.
 */
using System.Collections.Generic;

namespace Sources.Backend.OnlineTroubleshoot {
    internal class IssueTicket {
        private readonly Dictionary<OnlineIssue, bool> issuesResolution = new Dictionary<OnlineIssue, bool>();
        
        /// <summary>
        /// Only issues that have been recorded count; an empty ticket reports no unresolved issues.
        /// </summary>
        public bool hasUnresolvedIssues() {
            foreach (var pair in issuesResolution) {
                var isResolved = pair.Value;
            
                if (!isResolved) {
                    return true;
                }
            }

            return false;
        }

        public void addResult(OnlineIssue issue, bool isResolved) {
            if (isResolved) {
                resolve(issue);
            }
            else {
                reject(issue);
            }
        }
        
        public void resolve(OnlineIssue issue) {
            issuesResolution[issue] = true;
        }

        /// <summary>
        /// An issue that was never recorded counts as unresolved here, even though
        /// hasUnresolvedIssues ignores it.
        /// </summary>
        public bool isResolved(OnlineIssue issue) {
            return issuesResolution.TryGetValue(issue, out bool isResolved) && isResolved;
        }
        
        public void reject(OnlineIssue issue) {
            issuesResolution[issue] = false;
        }

        /// <summary>
        /// Lists the names of rejected issues, each followed by a space, for example
        /// "InternetConnection ".
        /// </summary>
        public string getUnresolvedListDebug() {
            var result = string.Empty;
            foreach (var pair in issuesResolution) {
                var issue = pair.Key;
                var isResolved = pair.Value;
            
                if (!isResolved) {
                    result += $"{issue.ToString()} ";
                }
            }

            return result;
        }
    }
}
