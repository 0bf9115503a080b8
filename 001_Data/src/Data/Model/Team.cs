/*
 * Entity that holds a team's numeric id and its name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    public class Team 
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

}
