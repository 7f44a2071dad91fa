namespace RenriNor.EventAttendanceDB
{
    using Dapper;
    using Dapper.Contrib.Extensions;
    using RenriNor.Model;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Linq;
    /// <summary>
    /// Uses the connections of BaseDB. Incharge for database insert, edit and display Attendee.
    /// </summary>
    public class tblAttendee
    {
        /// <summary>
        /// Table name is concatenated into every statement below, so it must stay a plain
        /// identifier.
        /// </summary>
        static String TBL_NAME = "attendee";
        /// <summary>
        /// One shared instance, so badge codes generated in quick succession don't come from
        /// freshly seeded generators with the same seed.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// function accepts Attendee entity as a parameter, add the attendee in database
        /// </summary>
        /// <param name="attendee">clsAttendee type parameter, contains attendee entity</param>
        /// <returns>Return attendee ID</returns>
        public static long add(clsAttendee attendee)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Inserting as BaseAttendee makes Dapper.Contrib map only the columns of the base
                // type, so extra properties of clsAttendee are not written.
                return conn.Insert<BaseAttendee>(attendee);
            }
        }
        /// <summary>
        /// function accepts Attendee entity as a parameter, update the attendee in database
        /// </summary>
        /// <param name="attendee">clsAttendee type parameter, contains attendee entity</param>
        /// <returns>return true for sucess and false for failure</returns>
        public static bool update(clsAttendee attendee)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Update also goes through BaseAttendee, so only base-type columns are written,
                // keyed by the attendee's ID.
                return conn.Update<BaseAttendee>(attendee);
            }
        }
        /// <summary>
        /// function to deactivate all active attendees in DB
        /// </summary>
        /// <returns>return true if any attendee was deactivated, otherwise false</returns>
        public static Boolean deleteAll()
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Rows are kept and only flagged inactive. The WHERE clause makes the result false
                // when no active rows were left to change.
                return conn.Execute("Update " + TBL_NAME + " SET IsActive = 0 WHERE IsActive != 0") > 0;
            }
        }
        /// <summary>
        /// function take Attendee Id and its type as a parameter and return Attendee entity
        /// </summary>
        /// <param name="strId">attendee Id</param>
        /// <param name="typeOfId">1 for Badge ID, 2 for Attendee ID</param>
        /// <returns>clsAttendee ientity </returns>
        public static clsAttendee getAttendeeById(string strId, short typeOfId)
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " /**where**/ ");
            // Any other typeOfId adds no condition, so the first row of the whole table is
            // returned.
            if (typeOfId == 1)
                builder.Where("BadgeID = @strId", new { strId = strId });
            else if (typeOfId == 2)
                builder.Where("AttendeeID = @strId", new { strId = strId });

            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }

        public static clsAttendee getAttendeeById(string ConnStr, string strId, short typeOfId)
        {
            var builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " /**where**/ ");
            // This overload also accepts 3 to match on the primary key. Any other value adds no
            // condition and returns the first row of the table.
            if (typeOfId == 1)
                builder.Where("BadgeID = @strId", new { strId = strId });
            else if (typeOfId == 2)
                builder.Where("AttendeeID = @strId", new { strId = strId });
            else if (typeOfId == 3)
                builder.Where("ID = @strId", new { strId = strId });

            using (SQLiteConnection conn = BaseDB.getDefaultConnection(ConnStr)) 
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }
        /// <summary>
        /// function to check if another attendee than the given one already uses the email, if yes return true else false
        /// </summary>
        /// <param name="email"></param>
        /// <param name="attendeeId"></param>
        /// <returns>Boolean value (true or false)</returns>
        public static bool checkIfEmailExists(string email, long attendeeId)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Excluding the attendee's own ID lets an edit keep its current email. For a new
                // attendee, pass an ID that no row has.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE EmailAddress = @EmailAddress AND ID <> @ID", new { EmailAddress = email, ID = attendeeId }) > 0;
            }
        }
        public static clsAttendee getAttendeeByUniqueId(String uniqueId)
        {
            var builder = new SqlBuilder();
            // The unique ID is matched against EmailAddress.
            var selector = builder.AddTemplate("SELECT * FROM " + TBL_NAME + " WHERE EmailAddress = @UniqueID", new { UniqueID = uniqueId });
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }
        /// <summary>
        /// function accep two parameter attendee ID and atendee primary key and if attendee ID already exists return ture else flase
        /// </summary>
        /// <param name="strAttendeeId">Attendee ID</param>
        /// <param name="attendeeId">Attendee primary key</param>
        /// <returns>True if the attendee ID is already used by another active attendee, otherwise returns false</returns>
        public static bool checkIfAttendeeIDExists(string strAttendeeId, long attendeeId)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Only active rows count, so an attendee ID held by a deactivated attendee can be
                // given to someone else.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE AttendeeID = @AttendeeID AND ID <> @ID AND IsActive = 1 ", new { AttendeeID = strAttendeeId, ID = attendeeId }) > 0;
            }
        }
        /// <summary>
        /// function accep two parameter badge ID and atendee primary key and if badge ID already exists return ture else flase
        /// </summary>
        /// <param name="badgeId">Badge ID</param>
        /// <param name="attendeeId">Attendee primary key</param>
        /// <returns>True if the badge ID is already used by another active attendee, otherwise returns false</returns>
        public static bool checkIfBadgeIDExists(string badgeId, long attendeeId)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // As with attendee IDs, only active rows count, and the attendee's own row is
                // excluded.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE BadgeID = @BadgeID AND ID <> @ID AND IsActive = 1 ", new { BadgeID = badgeId, ID = attendeeId }) > 0;
            }
        }
        /// <summary>
        /// function accept the Attendee badge ID and if attendee badge ID already exists return ture else flase
        /// </summary>
        /// <param name="badgeID"></param>
        /// <returns>True if the badge ID, with or without a leading zero, already exists, otherwise returns false</returns>
        public static bool IsBadgeIDExist(string badgeID)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Also matches the stored form with one leading zero, e.g. "123" finds "123" or
                // "0123". Inactive rows count too.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE BadgeID = @BadgeID OR BadgeID = @badgeID1", new { BadgeID = badgeID, badgeID1 = "0" + badgeID  }) > 0;
            }
        }
        /// <summary>
        /// function accept the Attendee badge ID and if attendee badge ID already exists return ture else flase
        /// </summary>
        /// <param name="badgeID"></param>
        /// <returns>True if the badge ID already exists, otherwise returns false</returns>
        public static bool IsBadgeExist(string badgeID)
        {
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                // Exact match only, across active and inactive rows. This is the uniqueness test
                // used for generated badge codes.
                return conn.ExecuteScalar<long>("SELECT COUNT(*) FROM " + TBL_NAME + " WHERE BadgeID = @BadgeID", new { BadgeID = badgeID }) > 0;
            }
        }
        /// <summary>
        /// function accept the Primary badge ID or secondary badge ID in string format
        /// </summary>
        /// <param name="badgeID"></param>
        /// <returns>return Attendee class object, otherwise return null</returns>
        public static clsAttendee getByBadgeIDSecondaryID(String badgeID)
        {
            var builder = new SqlBuilder();
            // One leading zero is dropped and the value lower-cased, and the query then tries both
            // forms. For example, "0AB12" becomes "ab12", and the query matches "ab12" or "0ab12"
            // in either the badge or the attendee ID column, ignoring case. A null badgeID throws
            // here.
            var BadgeID = badgeID.StartsWith("0") ? badgeID.Substring(1).ToLower() : badgeID.ToLower();
            var selector = builder.AddTemplate("SELECT att.*, d.Name AS [DepartmentName] FROM " + TBL_NAME +
                                               " att " +
                                               " LEFT JOIN department d ON att.DepartmentID = d.ID " +
                                               " WHERE lower(BadgeID) = @BadgeID OR lower(BadgeID) = @badgeID1 " +
                                               " OR lower(AttendeeID) = @BadgeID OR lower(AttendeeID) = @badgeID1 ",
                                               new { BadgeID, badgeID1 = "0" + BadgeID });
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }

        public static clsAttendee getByBadgeIDSecondaryID(string ConnStr, String badgeID)
        {
            var builder = new SqlBuilder();
            // Same normalisation as the overload above, against the given connection string.
            var BadgeID = badgeID.StartsWith("0") ? badgeID.Substring(1).ToLower() : badgeID.ToLower();
            var selector = builder.AddTemplate("SELECT att.*, d.Name AS [DepartmentName] FROM " + TBL_NAME +
                                               " att " +
                                               " LEFT JOIN department d ON att.DepartmentID = d.ID " +
                                               " WHERE lower(BadgeID) = @BadgeID OR lower(BadgeID) = @badgeID1 " +
                                               " OR lower(AttendeeID) = @BadgeID OR lower(AttendeeID) = @badgeID1 ",
                                               new { BadgeID, badgeID1 = "0" + BadgeID });
            using (SQLiteConnection conn = BaseDB.getDefaultConnection(ConnStr))
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters).FirstOrDefault();
            }
        }
        /// <summary>
        /// function accepts department Id, one tag Id or one more tag Id and filter value, it returns all the Active or
        /// deactive attendee according to pagination parameter page number and page size, filtering is done by search
        /// attendee by: firstname, lastname, email, company, attendee ID, badge ID
        /// </summary>
        /// <param name="deptId">Department Id</param>
        /// <param name="tags">tag list</param>
        /// <param name="isActive">1 for active, 0 for deactive</param>
        /// <param name="filterValue">firstname, lastname, email, company, attendee ID, badge ID</param>
        /// <param name="pageNum">Page number to show from</param>
        /// <param name="pageSize">Page size, page size 0 means all data</param>
        /// <returns>all attendee according to  filter parameter</returns>
        public static IEnumerable<clsAttendee> get(int? deptId, List<int> tags, bool isActive, string filterValue, int pageNum, int pageSize)
        {
            SqlBuilder builder = new SqlBuilder();
            // pageSize 0 leaves out LIMIT, and OFFSET is added only with a LIMIT from page 2 on. For
            // example, pageNum 3 with pageSize 20 gives LIMIT 20 OFFSET 40. The inner query pages
            // the attendees (GROUP BY e.ID gives one row each); the outer one returns a row per tag.
            var selector = builder.AddTemplate("SELECT e.*, " +
                                               "       et.*, " +
                                               "       d.* " +
                                        " FROM " + TBL_NAME + " e " +
                                        " LEFT JOIN Department d ON e.DepartmentID = d.Id " +
                                        " LEFT JOIN attendeeTag et ON e.ID = et.AttendeeID " +
                                        " WHERE e.ID IN (SELECT e.ID FROM " + TBL_NAME + " e LEFT JOIN attendeeTag et ON e.ID = et.AttendeeID " +
                                        " /**where**/ " +
                                        " GROUP BY e.ID ORDER BY e.FirstName asc " + (pageSize == 0 ? String.Empty : "LIMIT @take ") + ((pageNum - 1) > 0 && pageSize != 0 ? "OFFSET @skip" : string.Empty) + ") ORDER BY e.FirstName asc", new { take = pageSize, skip = (pageNum - 1) * pageSize });


            // Active state is written into the SQL as a literal 1 or 0.
            builder.Where("(e.IsActive = " + (isActive == true ? "1" : "0") + ")");
            if (!string.IsNullOrWhiteSpace(filterValue))
            {
                // The search text is wrapped in % and matched as a substring across all six
                // columns. LIKE in SQLite ignores case for ASCII letters.
                builder.Where("(e.FirstName LIKE @filterValue OR e.LastName LIKE @filterValue OR " +
                              "e.EmailAddress LIKE @filterValue OR e.Company LIKE @filterValue OR e.AttendeeID " +
                              "LIKE @filterValue OR e.BadgeID LIKE @filterValue)", new { filterValue = "%" + filterValue + "%" });
            }
            if (tags != null && tags.Count > 0)
            {
                string tagIds = "";
                foreach (var tagId in tags)
                {
                    tagIds += tagId.ToString() + ",";
                }
                // Drops the trailing comma, e.g. tags 4 and 7 give "4,7". The values are ints, so
                // the list holds only digits and commas.
                tagIds = tagIds.Remove(tagIds.Length - 1);
                // Filtering on the joined tag column keeps attendees that have any one of the
                // listed tags.
                builder.Where("et.TagID in (" + tagIds + ")");
            }
            // Null or non-positive department IDs mean no department filter.
            if (deptId.HasValue && deptId > 0)
                builder.Where("e.DepartmentID = " + deptId);
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();

                // Rows are folded by attendee ID. The department name is taken from the first row
                // seen, and each non-null tag row is appended to that attendee.
                var lookup = new Dictionary<long, clsAttendee>();
                conn.Query<clsAttendee, clsAttendeeTag, clsDepartment, clsAttendee>(selector.RawSql, (e, et, d) =>
                {
                    clsAttendee existingAttendee;
                    if (!lookup.TryGetValue(e.ID, out existingAttendee))
                    {
                        if (d != null)
                            e.DepartmentName = d.Name;
                        lookup.Add(e.ID, existingAttendee = e);
                    }
                    if (et != null)
                        existingAttendee.AttendeeTags.Add(et);

                    return existingAttendee;
                }, selector.Parameters, splitOn: "ID,Id,Id");

                return lookup.Values;
            }
        }
        /// <summary>
        /// function accepts department Id, one tag Id or one more tag Id and filter value, it returns count of all the
        /// records of List of atendee
        /// count means total record count with the given  Department Id, one tag Id or more tag Id, filter value in pag (page one)
        /// filtering is done by search attendee by: firstname, lastname, email, company, attendee ID, badge ID
        /// </summary>
        /// <param name="deptId">Department Id</param>
        /// <param name="tags">tag list</param>
        /// <param name="isActive">1 for active, 0 for deactive</param>
        /// <param name="filterValue">firstname, lastname, email, company, attendee ID, badge ID</param>
        /// <returns>all attendee according to count</returns>
        public static long count(int? deptId, List<int> tags, bool isActive, string filterValue)
        {
            SqlBuilder builder = new SqlBuilder();
            // DISTINCT makes an attendee with several matching tags count once. The filters must
            // stay the same as in get so that count and pages agree.
            var selector = builder.AddTemplate("SELECT COUNT(DISTINCT e.ID) FROM " + TBL_NAME + " e LEFT JOIN attendeeTag et ON e.ID = et.AttendeeID" +
                                               " /**where**/ ");
            builder.Where("(e.IsActive = " + (isActive == true ? "1" : "0") + ")");
            if (!String.IsNullOrWhiteSpace(filterValue))
            {
                builder.Where("(e.FirstName LIKE @filterValue OR e.LastName LIKE @filterValue OR " +
                              "e.EmailAddress LIKE @filterValue OR e.Company LIKE @filterValue OR e.AttendeeID " +
                              "LIKE @filterValue OR e.BadgeID LIKE @filterValue)", new { filterValue = "%" + filterValue + "%" });
            }
            if (tags != null && tags.Count > 0)
            {
                string tagIds = "";
                foreach (var tagId in tags)
                {
                    tagIds += tagId.ToString() + ",";
                }
                tagIds = tagIds.Remove(tagIds.Length - 1);
                builder.Where("et.TagID in (" + tagIds + ")");
            }
            if (deptId.HasValue && deptId > 0)
                builder.Where("e.DepartmentID = " + deptId);
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<long>(selector.RawSql, selector.Parameters);
            }
        }
        /// <summary>
        /// function to search active attendees by first and last name in database, search criteria "like", returns all active attendees if both firstname and lastname are empty or null
        /// </summary>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <returns>IEnumerable<clsAttendee></returns>
        public static IEnumerable<clsAttendee> getByNameSearch(String firstName, String lastName)
        {
            try
            {
                SqlBuilder builder = new SqlBuilder();
                var selector = builder.AddTemplate("SELECT att.*, d.Name AS [DepartmentName] FROM " + TBL_NAME + " att LEFT JOIN department d ON att.DepartmentID = d.ID " +
                                                    " /**where**/ ");
                // Only active attendees are searched. Empty or null names add no condition, so
                // both empty returns every active attendee.
                builder.Where("IsActive = 1");

                if (!string.IsNullOrEmpty(firstName))
                    builder.Where("FirstName LIKE @firstName", new { firstName = "%" + firstName + "%" });
                if (!string.IsNullOrEmpty(lastName))
                    builder.Where("LastName LIKE @lastName", new { lastName = "%" + lastName + "%" });

                using (SQLiteConnection conn = BaseDB.getDefaultConnection())
                {
                    // Dapper opens the closed connection for the query, and the default buffered
                    // query has read all rows before the using block disposes it.
                    return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static IEnumerable<clsAttendee> getByNameSearch(String ConnStr, String firstName, String lastName)
        {
            try
            {
                SqlBuilder builder = new SqlBuilder();
                var selector = builder.AddTemplate("SELECT att.*, d.Name AS [DepartmentName] FROM " + TBL_NAME + " att LEFT JOIN department d ON att.DepartmentID = d.ID " +
                                                    " /**where**/ ");
                builder.Where("IsActive = 1");

                if (!string.IsNullOrEmpty(firstName))
                    builder.Where("FirstName LIKE @firstName", new { firstName = "%" + firstName + "%" });
                if (!string.IsNullOrEmpty(lastName))
                    builder.Where("LastName LIKE @lastName", new { lastName = "%" + lastName + "%" });

                using (SQLiteConnection conn = BaseDB.getDefaultConnection(ConnStr))
                {
                    return conn.Query<clsAttendee>(selector.RawSql, selector.Parameters);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// function accepts department Id, one tag Id and date from and date to according to date created ,it returns all the Active or
        /// deactive attendee sorted by the given column
        /// </summary>
        /// <param name="deptId">Department Id</param>
        /// <param name="tagID">tag Id</param>
        /// <param name="isActive">1 for active, 0 for deactive</param>
        /// <param name="fromDate">date from</param>
        /// <param name="toDate">date to </param>
        /// <returns>all attendee according to  filter parameter</returns>
        public static IEnumerable<clsAttendee> getAttendeesByDateRange(long? deptId, long? tagID, bool isActive, string sortByColumn, string orderBy,  DateTime? fromDate, DateTime? toDate)
        {
            // The sort column is written into ORDER BY, so only letters, digits and underscores
            // are accepted. Anything else falls back to FirstName.
            if (string.IsNullOrEmpty(sortByColumn) || !sortByColumn.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                sortByColumn = "FirstName";
            // Only "desc" in any case gives a descending sort; every other value becomes "asc".
            orderBy = string.Equals(orderBy, "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";

            SqlBuilder builder = new SqlBuilder();
            var selector = builder.AddTemplate("SELECT e.*, et.*, d.* FROM " +
                                               TBL_NAME + " e " +
                                               "LEFT JOIN Department d ON e.DepartmentID = d.Id " +
                                               "LEFT JOIN attendeeTag et ON e.ID = et.AttendeeID " +
                                               "/**where**/ " +
                                               "GROUP BY e.ID ORDER BY e." + sortByColumn + " " + orderBy);

            builder.Where("(e.IsActive = " + (isActive == true ? "1" : "0") + ")");
            // Both dates are needed for the range. date() compares whole days, so times are
            // ignored and toDate includes its entire day.
            if (fromDate != null && toDate != null)
                builder.Where("date(e.CreatedOn) BETWEEN date('" + fromDate.Value.ToString("yyyy-MM-dd HH:mm:ss") + "') AND date('"
                                                               + toDate.Value.ToString("yyyy-MM-dd HH:mm:ss") + "')");

            // Null or non-positive tag and department IDs mean no filter.
            if (tagID != null && tagID > 0)
                builder.Where("et.TagID = " + tagID);

            if (deptId != null && deptId > 0)
                builder.Where("e.DepartmentID = " + deptId);
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();

                var lookup = new Dictionary<long, clsAttendee>();
                conn.Query<clsAttendee, clsAttendeeTag, clsDepartment, clsAttendee>(selector.RawSql, (e, et, d) =>
                {
                    clsAttendee existingAttendee;
                    if (!lookup.TryGetValue(e.ID, out existingAttendee))
                    {
                        if (d != null)
                            e.DepartmentName = d.Name;
                        lookup.Add(e.ID, existingAttendee = e);
                    }
                    if (et != null)
                        existingAttendee.AttendeeTags.Add(et);

                    return existingAttendee;
                }, selector.Parameters, splitOn: "ID,Id,Id");

                return lookup.Values;
            }
        }

        public static List<clsAttendee> getGuestAttendee(long EventId, long HostAttendeeId, long eventAttendanceId)
        {
            SqlBuilder builder = new SqlBuilder();

            // The guest rows are matched to their host attendee and to the event. The host's badge
            // ID and name come from the attendee table.
            var selector = builder.AddTemplate(@"SELECT ea.FirstName,ea.LastName,ea.EmailAddress, ea.HostAttendeeID,a.FirstName as HostFirstName,a.LastName  as HostLastName,e.EventName,a.BadgeID FROM eventGuestAttendence ea
                              JOIN attendee a ON ea.HostAttendeeID == a.ID JOIN event e ON ea.EventId == e.ID WHERE ea.EventId = " + EventId.ToString()+
                              " AND ea.HostAttendeeID = "+HostAttendeeId.ToString()+" AND EventAttendenceId = "+eventAttendanceId.ToString());

            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql).ToList();
            }
        }

        public static List<clsAttendee> getGuestAttendee(string ConnStr, long EventId, long HostAttendeeId, long eventAttendanceId)
        {
            SqlBuilder builder = new SqlBuilder();

            // Unlike the overload above, this query also returns the host's attendee ID and email.
            var selector = builder.AddTemplate(@"SELECT ea.FirstName,ea.LastName,ea.EmailAddress, ea.HostAttendeeID,a.FirstName as HostFirstName,a.LastName  as HostLastName,e.EventName,a.BadgeID,a.AttendeeID,a.EmailAddress as HostEmailAddress FROM eventGuestAttendence ea
                              JOIN attendee a ON ea.HostAttendeeID == a.ID JOIN event e ON ea.EventId == e.ID WHERE ea.EventId = " + EventId.ToString() +
                              " AND ea.HostAttendeeID = " + HostAttendeeId.ToString() + " AND EventAttendenceId = " + eventAttendanceId.ToString());

            using (SQLiteConnection conn = BaseDB.getDefaultConnection(ConnStr))
            {
                conn.Open();
                return conn.Query<clsAttendee>(selector.RawSql).ToList();
            }
        }
        /// <summary>
        /// function to sign event attendee sign in/sign out by event schedule Id
        /// filter Type: 1- unsigned and signed attendees, 2 -signed attendees, 3 -unsigned attendees 
        /// </summary>
        /// <param name="eventScheduleId">Event schedule Id</param>
        /// <param name="orderBy">string eg: orderBy="Firstname asc"</param>
        /// <param name="pageNum">int pageNum = 1</param>
        /// <param name="pageSize">int pageSize = PAGE_SIZE</param>
        /// <param name="filterType">int filterType = 1 // unsigned and signed attendees, 2 - signed attendees and 3 - unsigned attendees only</param>
        /// <returns>list of attendee(clsAttendee) signed in the given event</returns>
        public static IEnumerable<clsEventAttendees> listAttendeeByEventSchedule(int eventScheduleId, string orderBy, int pageNum, int pageSize, int filterType, string strSearchByLastName)
        {
            try
            {
                SqlBuilder builder = new SqlBuilder();
                // orderBy is written into the SQL as it is, so only a column and a direction such as
                // "LastName desc" are taken; anything else sorts by first name.
                if (string.IsNullOrEmpty(orderBy) || !orderBy.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == ' '))
                    orderBy = "FirstName asc";
                // The LastNameSearch parameter is always bound, but it is only referenced when a
                // search text is given.
                string strAdditional = !string.IsNullOrEmpty(strSearchByLastName) ? "AND atn.LastName LIKE @LastNameSearch " : " ";
                string filter = " " + strAdditional; // unsigned and signed attendees
                if (filterType == 2)
                    filter = "AND eat.ID IS NOT NULL " + strAdditional; // signed attendees only
                if (filterType == 3)
                    filter = "AND eat.ID IS NULL " + strAdditional; // unsigned attendees only

                // The union has three branches. The first covers attendees in the event's
                // department. The second covers attendees that share a tag with the event. The
                // third covers all attendees, but only when the event has neither tags nor a
                // department. The LEFT JOIN on eventAttendance decides signed-in status: eat.ID is
                // null when the attendee has not signed in. For unsigned attendees, StartTime and
                // EndTime fall back to the event's dates.
                var getAttendeeBySpecificAttendee =
                    builder.AddTemplate("SELECT DISTINCT atn.*, " +
                                        "d.Name AS [DepartmentName], " +
                                        "CASE WHEN eat.ID IS NULL THEN e.StartDate ELSE eat.TimeIn END AS [StartTime], " +
                                        "CASE WHEN eat.ID IS NULL THEN e.EndDate ELSE eat.TimeOut END AS [EndTime], " +
                                        "eat.ID AS [EventAttendanceID]" +
                                        "FROM eventSchedule es " +
                                        "INNER JOIN event e ON e.Id = es.EventId " +
                                        "INNER JOIN attendee atn on atn.DepartmentID = e.DepartmentID " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "LEFT JOIN department d ON atn.DepartmentID = d.ID " +
                                        "WHERE es.Id = @EventScheduleID " + filter +
                                        "UNION " +
                                        "SELECT DISTINCT atn.*, " +
                                        "d.Name AS [DepartmentName], " +
                                        "CASE WHEN eat.ID IS NULL THEN e.StartDate ELSE eat.TimeIn END AS [StartTime], " +
                                        "CASE WHEN eat.ID IS NULL THEN e.EndDate ELSE eat.TimeOut END AS [EndTime], " +
                                        "eat.ID AS [EventAttendanceID]" +
                                        "FROM eventSchedule es " +
                                        "INNER JOIN event e ON e.Id = es.EventId " +
                                        "INNER JOIN eventTag evt ON e.Id = evt.EventID " +
                                        "INNER JOIN attendeeTag et ON evt.TagID = et.TagID " +
                                        "INNER JOIN attendee atn ON et.AttendeeID = atn.ID " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "LEFT JOIN department d ON atn.DepartmentID = d.ID " +
                                        "WHERE es.ID = @EventScheduleID " + filter +
                                        "UNION " +
                                        "SELECT DISTINCT atn.*, " +
                                        "d.Name AS [DepartmentName], " +
                                        "CASE WHEN eat.ID IS NULL THEN evnt.StartDate ELSE eat.TimeIn END AS [StartTime], " +
                                        "CASE WHEN eat.ID IS NULL THEN evnt.EndDate ELSE eat.TimeOut END AS [EndTime], " +
                                        "eat.ID AS [EventAttendanceID]" +
                                        "FROM attendee atn, eventSchedule es " +
                                        "INNER JOIN event evnt ON es.EventID = evnt.ID " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "LEFT JOIN department d ON atn.DepartmentID = d.ID " +
                                        "WHERE (SELECT COUNT(et.ID) FROM  eventTag et WHERE et.EventID = es.EventID) = 0 AND " +
                                              "(SELECT COUNT(e.DepartmentID) FROM event e WHERE es.EventID = e.ID) = 0 AND " +
                                              "es.ID = @EventScheduleID " + filter +
                                              "ORDER BY " + orderBy + " " + (pageSize == 0 ? String.Empty : "LIMIT @take ") + ((pageNum - 1) > 0 && pageSize != 0 ? "OFFSET @skip " : string.Empty), new { take = pageSize, skip = (pageNum - 1) * pageSize, EventScheduleID = eventScheduleId, Filter = filter, LastNameSearch = "%" + strSearchByLastName + "%" });

                using (SQLiteConnection conn = BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    var lst = conn.Query<clsEventAttendees>(getAttendeeBySpecificAttendee.RawSql,
                                                            getAttendeeBySpecificAttendee.Parameters);
                    // One attendee can come from more than one branch with different columns, so
                    // only the first row per ID is kept. This happens after paging, so a page can
                    // hold fewer than pageSize rows.
                    return lst.GroupBy(p => p.ID).Select(g => g.First()).ToList();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// function to sign event attendee sign in/sign out count by event schedule Id
        /// filter Type: 1- unsigned and signed attendees, 2 -signed attendees, 3 -unsigned attendees 
        /// </summary>
        /// <param name="eventScheduleId">Event schedule Id</param>
        /// <param name="orderBy">string eg: orderBy="Firstname asc"</param>
        /// <param name="filterType">int filterType = 1 // unsigned and signed attendees, 2 - signed attendees and 3 - unsigned attendees only</param>
        /// <returns>count</returns>
        public static long countListAttendeeByEventSchedule(int eventScheduleId, string orderBy, int filterType, string strSearchByLastName)
        {
            try
            {
                SqlBuilder builder = new SqlBuilder();
                string strAdditional = !string.IsNullOrEmpty(strSearchByLastName) ? "AND atn.LastName LIKE @LastNameSearch " : " ";
                string filter = " " + strAdditional; // unsigned and signed attendees
                if (filterType == 2)
                    filter = "AND eat.ID IS NOT NULL " + strAdditional; // signed attendees only
                if (filterType == 3)
                    filter = "AND eat.ID IS NULL " + strAdditional; // unsigned attendees only

                // The branches and filters must match listAttendeeByEventSchedule so that the
                // count agrees with the listed rows.
                var getAttendeeBySpecificAttendee =
                    builder.AddTemplate("SELECT DISTINCT atn.* " +
                                        "FROM eventSchedule es " +
                                        "INNER JOIN event e ON e.Id = es.EventId " +
                                        "INNER JOIN attendee atn on atn.DepartmentID = e.DepartmentID " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "WHERE es.Id = @EventScheduleID " + filter +
                                        "UNION " +
                                        "SELECT DISTINCT atn.* " +
                                        "FROM eventSchedule es " +
                                        "INNER JOIN event e ON e.Id = es.EventId " +
                                        "INNER JOIN eventTag evt ON e.Id = evt.EventID " +
                                        "INNER JOIN attendeeTag et ON evt.TagID = et.TagID " +
                                        "INNER JOIN attendee atn ON et.AttendeeID = atn.ID " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "WHERE es.ID = @EventScheduleID " + filter +
                                        "UNION " +
                                        "SELECT DISTINCT atn.* " +
                                        "FROM attendee atn, eventSchedule es " +
                                        "LEFT JOIN eventAttendance eat ON atn.ID = eat.AttendeeID AND eat.EventScheduleID = @EventScheduleID " +
                                        "WHERE (SELECT COUNT(et.ID) FROM  eventTag et WHERE et.EventID = es.EventID) = 0 AND " +
                                              "(SELECT COUNT(e.DepartmentID) FROM event e WHERE es.EventID = e.ID) = 0 AND " +
                                              "es.ID = @EventScheduleID " + filter, new { EventScheduleID = eventScheduleId, LastNameSearch = "%" + strSearchByLastName + "%" });

                using (SQLiteConnection conn = BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    var lst = conn.Query<clsEventAttendees>(getAttendeeBySpecificAttendee.RawSql, getAttendeeBySpecificAttendee.Parameters);
                    // The count is taken over rows fetched into memory, not by a COUNT query.
                    return lst.Count();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public static String GenerateNewBadgeID(int length)
        {
            // Each character is drawn from 34 symbols: the letters plus digits 2 to 9, with 0 and
            // 1 left out. A length of 6 gives 34^6, about 1.5 billion codes.
            string result = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ23456789", length)
                                                 .Select(s => s[random.Next(s.Length)]).ToArray());
            // On a clash the method retries with length 8, whatever length was asked for. It
            // recurses until it finds a code that no row, active or inactive, uses.
            if (IsBadgeExist(result))
                return GenerateNewBadgeID(8);
            else
                return result;
        }
        public static long countOfExistingAllAttendees()
        {
            SqlBuilder builder = new SqlBuilder();
            // Only active attendees are counted.
            var selector = builder.AddTemplate("SELECT COUNT(DISTINCT a.ID) FROM " + TBL_NAME + " a WHERE a.IsActive = 1");
            using (SQLiteConnection conn = BaseDB.getDefaultConnection())
            {
                conn.Open();
                return conn.ExecuteScalar<long>(selector.RawSql, selector.Parameters);
            }
        }
    }
}
