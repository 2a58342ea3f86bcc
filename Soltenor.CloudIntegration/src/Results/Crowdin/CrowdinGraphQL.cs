using System;
using System.Runtime.Serialization;

namespace Soltenor.CloudIntegration.Results.Crowdin
{
    /*
     * Responses received from https://api.crowdin.com/api/graphql queries.
     * [note] The entire class is too complex to generate schema from (https://go.microsoft.com/fwlink/?linkid=870687)
     * 
     * Example:
     * {"data": { "viewer": {"projects": 
     *      {"edges":[ {"node":
     *          {"name":"ObsoleteProject","languages":[{"id": "de"} ], 
     *          "targetLanguages":[ {"id":"de"}]}}, 
     *          {"node": {"name":"Project2","languages":[{"id":"eng"}], 
     *          "targetLanguages": [{"id":"fr"}, { ... }] }} ] ..
    {
      "data": {
        "viewer": {
          "projects": {
            "edges": [
              {
                "node": {
                  "name": "ObsoleteProject",
                  "languages": [
                    {
                      "id": "de"
                    }
                  ],
                  "targetLanguages": [
                    {
                      "id": "de"
                    }
                  ]
                }
              },
              {
                "node": {
                  "name": "Project2",
                  "languages": [
                    {
                      "id": "eng"
                    }
                  ],
                  "targetLanguages": [
                    {
                      "id": "fr"
                    },
                    {
                      "id": "zh-HK"
                    }
                  ]
                }
              }, ...
            ]}}}}
    */

    // Example response to get available projects:
    // {"data":{"viewer":{"projects":{"edges":[{"node":{"name":"ObsoleteProject","languages":[{"id":"de"}],"targetLanguages":[{"id":"de"}]}},{"node":{"name":"Project2","languages":[{"id":"eng"}],"targetLanguages":[{"id":"fr"},{"id":"zh-HK"}]}},...]}}}}

    [DataContract]
    public class CrowdinGraphQLResponse
    {
        /// <summary>
        /// Root of the GraphQL reply; the nesting data, viewer, projects mirrors the example above,
        /// so renaming any level breaks deserialization.
        /// </summary>
        [DataMember(Name = "data")]
        public CrowdinGraphQLData Data { get; set; }
    }

    [DataContract]
    public class CrowdinGraphQLData
    {
        [DataMember(Name = "viewer")]
        public CrowdinGraphQLViewer Viewer { get; set; }
    }

    [DataContract]
    public class CrowdinGraphQLViewer
    {
        [DataMember(Name = "projects")]
        public CrowdinGraphQLProjectConnection Projects { get; set; }
    }

    //
    // schema { query: RootQueryType mutation: RootMutationType }
    //  type Connection {
    //  edges: [Edge]
    //  nodes: [Model]
    //  pageInfo: PageInfo
    //  "Total amount of records in the set"
    //  totalCount: Int
    //}
    //

    [DataContract]
    public class CrowdinGraphQLProjectConnection
    {
        /// <summary>
        /// Each edge wraps one project node; an empty edges array means no projects on this page.
        /// </summary>
        [DataMember(Name = "edges")]
        public CrowdinGraphQLProjectEdge[] Edges { get; set; }

        /// <summary>
        /// Used for paging: while HasNextPage is true, EndCursor is passed to fetch the next page.
        /// </summary>
        [DataMember(Name = "pageInfo")]
        public CrowdinGraphQLPageInfo PageInfo { get; set; }
    }

    [DataContract]
    public class CrowdinGraphQLProjectEdge
    {
        [DataMember(Name = "node")]
        public CrowdinGraphQLProject Node { get; set; }
    }

    /// <summary>
    /// Languages carry only the id, such as "de", "eng" or "zh-HK" in the example.
    /// </summary>
    [DataContract]
    public class CrowdinGraphQLLanguage
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }

    [DataContract]
    public class CrowdinGraphQLPageInfo
    {
        /// <summary>
        /// A missing hasNextPage deserializes as false, which ends paging.
        /// </summary>
        [DataMember(Name = "hasNextPage")]
        public bool HasNextPage { get; set; }

        /// <summary>
        /// Null when the page is empty or the cursor is absent.
        /// </summary>
        [DataMember(Name = "endCursor")]
        public String EndCursor { get; set; }
    }
}
