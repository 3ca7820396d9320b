/*
 * Reads genre names and a favourite flag from a dynamic Json.NET object, returning an empty string
 * or false when the data is absent.
 */
using System;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
         string GetGenreNames(dynamic data)
        {
            string genres = string.Empty;

            dynamic genreNames = data.genreNames;

            // Only string and array tokens are read; any other token type leaves the empty string.
            if (genreNames.Type == JTokenType.String)
            {
                if (!string.IsNullOrEmpty(genreNames.Value))
                    genres = Convert.ToString(genreNames.Value);
            }
            else if (genreNames.Type == JTokenType.Array)
            {
                if (genreNames.Count > 0)
                    genres = string.Join(", ", genreNames);
            }

            return genres;
        }

         bool IsFavourite(dynamic data)
        {
            bool result = false;
            // A missing "favourite" property means not favourite.
            if (HasJsonProperty(data, "favourite"))
            {
                result = (bool)data.favourite;
            }
            else return false;

            return result;
        }
    }
}
