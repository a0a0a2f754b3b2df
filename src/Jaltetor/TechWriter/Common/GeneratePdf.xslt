<?xml version="1.0" encoding="utf-8"?>
<!--
	Turns output.xml (a DocBook 5 article) into the report definition that Obmevel.Report.Report
	loads and publishes as PDF (PdfOutput) or XPS (XpsOutput). The definition's vocabulary is
	described at the top of stubs/Obmevel/Report.cs.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:d="http://docbook.org/ns/docbook"
	exclude-result-prefixes="d">

	<xsl:output method="xml" indent="no" encoding="utf-8"/>

	<!-- PdfOutput passes every parameter; XpsOutput has no repeatTableHeaders or
		keepTableRowsSolid, and no text parameters when there is no text map. -->
	<xsl:param name="includeIndex" select="true()"/>
	<xsl:param name="includeToc" select="true()"/>
	<xsl:param name="includeBookmarks" select="true()"/>
	<xsl:param name="includeTableCellBorders" select="true()"/>
	<xsl:param name="repeatTableHeaders" select="true()"/>
	<xsl:param name="keepTableRowsSolid" select="true()"/>
	<xsl:param name="imageFolder" select="''"/>
	<xsl:param name="license" select="'full'"/>
	<xsl:param name="styles" select="/.."/>
	<xsl:param name="pageSize" select="'Letter'"/>
	<xsl:param name="orientation" select="'Portrait'"/>
	<xsl:param name="tocText" select="'Table of Contents'"/>
	<xsl:param name="indexText" select="'Index'"/>
	<xsl:param name="overviewText" select="'Overview'"/>

	<xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>
	<xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>
	<xsl:variable name="title" select="normalize-space(/d:article/d:title)"/>

	<!-- Block-level DocBook elements; everything else is inline and is gathered into paragraphs. -->
	<xsl:key name="block" match="d:para | d:simpara | d:bridgehead | d:programlisting | d:screen
		| d:itemizedlist | d:orderedlist | d:simplelist | d:variablelist | d:informaltable | d:table
		| d:mediaobject | d:section | d:note | d:blockquote" use="generate-id()"/>

	<!-- Index terms: the keywords of the topics, grouped by their first letter. -->
	<xsl:key name="letter" match="d:section[@role='topic']/d:info/d:keywordset/d:keyword"
		use="translate(substring(normalize-space(.), 1, 1), 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ')"/>

	<xsl:template match="/">
		<report title="{$title}" pageSize="{$pageSize}" orientation="{$orientation}"
			repeatHeaders="{$repeatTableHeaders}" keepRowsSolid="{$keepTableRowsSolid}">
			<xsl:if test="$license = 'trial'">
				<xsl:attribute name="watermark">
					<xsl:value-of select="concat($imageFolder, '\watermark.png')"/>
				</xsl:attribute>
			</xsl:if>
			<xsl:for-each select="$styles/xsl:attribute-set">
				<style name="{@name}">
					<xsl:for-each select="xsl:attribute">
						<xsl:attribute name="{@name}">
							<xsl:value-of select="normalize-space(.)"/>
						</xsl:attribute>
					</xsl:for-each>
				</style>
			</xsl:for-each>
			<xsl:apply-templates select="d:article/d:info"/>
			<xsl:apply-templates select="d:article"/>
		</report>
	</xsl:template>

	<!-- ******** Header, footer and cover ******** -->

	<xsl:template match="d:info">
		<header>
			<xsl:call-template name="slots">
				<xsl:with-param name="prefix" select="'header-'"/>
			</xsl:call-template>
		</header>
		<footer>
			<xsl:call-template name="slots">
				<xsl:with-param name="prefix" select="'footer-'"/>
			</xsl:call-template>
		</footer>
		<cover>
			<xsl:apply-templates select="d:cover/*"/>
		</cover>
	</xsl:template>

	<xsl:template name="slots">
		<xsl:param name="prefix"/>
		<left>
			<xsl:apply-templates select="d:annotation[@role = concat($prefix, 'left')]/node()" mode="inline"/>
		</left>
		<center>
			<xsl:apply-templates select="d:annotation[@role = concat($prefix, 'center')]/node()" mode="inline"/>
		</center>
		<right>
			<xsl:apply-templates select="d:annotation[@role = concat($prefix, 'right')]/node()" mode="inline"/>
		</right>
	</xsl:template>

	<!-- The cover's layout table puts its top, middle and bottom cells down the page. -->
	<xsl:template match="d:cover/d:informaltable[@class='layout']">
		<xsl:for-each select="d:tbody/d:tr/d:td | d:tr/d:td">
			<xsl:if test="position() &gt; 1">
				<space height="144"/>
			</xsl:if>
			<xsl:call-template name="blocks">
				<xsl:with-param name="align" select="'center'"/>
			</xsl:call-template>
		</xsl:for-each>
	</xsl:template>

	<!-- ******** Table of contents, topics and index ******** -->

	<xsl:template match="d:article">
		<xsl:variable name="overview" select="d:section[@role='inline']"/>
		<xsl:if test="$includeToc">
			<pagebreak/>
			<heading level="1" style="TocTitle" id="{generate-id(d:title)}">
				<xsl:if test="$includeBookmarks">
					<xsl:attribute name="bookmark"><xsl:value-of select="$tocText"/></xsl:attribute>
				</xsl:if>
				<xsl:value-of select="$tocText"/>
			</heading>
			<toc>
				<xsl:if test="$overview">
					<entry level="1" style="Toc1" target="{generate-id()}">
						<xsl:value-of select="$overviewText"/>
					</entry>
				</xsl:if>
				<xsl:apply-templates select="d:section[@role='topic']" mode="toc"/>
			</toc>
		</xsl:if>
		<xsl:if test="$overview">
			<xsl:call-template name="topic">
				<xsl:with-param name="text" select="$overviewText"/>
			</xsl:call-template>
		</xsl:if>
		<xsl:apply-templates select="d:section[@role='topic']"/>
		<xsl:if test="$includeIndex">
			<xsl:variable name="keywords" select="//d:section[@role='topic']/d:info/d:keywordset/d:keyword[normalize-space()]"/>
			<pagebreak/>
			<heading level="1" style="TocTitle" id="{generate-id(d:info)}">
				<xsl:if test="$includeBookmarks">
					<xsl:attribute name="bookmark"><xsl:value-of select="$indexText"/></xsl:attribute>
				</xsl:if>
				<xsl:value-of select="$indexText"/>
			</heading>
			<index>
				<xsl:for-each select="$keywords[generate-id() = generate-id(key('letter', translate(substring(normalize-space(.), 1, 1), $lower, $upper))[1])]">
					<xsl:sort select="translate(normalize-space(.), $lower, $upper)"/>
					<group title="{translate(substring(normalize-space(.), 1, 1), $lower, $upper)}" style="IndexHeading">
						<xsl:for-each select="key('letter', translate(substring(normalize-space(.), 1, 1), $lower, $upper))">
							<xsl:sort select="translate(normalize-space(.), $lower, $upper)"/>
							<entry style="IndexTerm" pageStyle="IndexPage">
								<xsl:attribute name="target">
									<xsl:apply-templates select="../../.." mode="id"/>
								</xsl:attribute>
								<xsl:value-of select="normalize-space(.)"/>
							</entry>
						</xsl:for-each>
					</group>
				</xsl:for-each>
			</index>
		</xsl:if>
	</xsl:template>

	<xsl:template match="d:section" mode="id">
		<xsl:choose>
			<xsl:when test="@xml:id">
				<xsl:value-of select="@xml:id"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="generate-id()"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:section[@role='topic']" mode="toc">
		<xsl:param name="level" select="1"/>
		<entry level="{$level}">
			<xsl:attribute name="style">
				<xsl:value-of select="concat('Toc', $level - ($level &gt; 4) * ($level - 4))"/>
			</xsl:attribute>
			<xsl:attribute name="target">
				<xsl:apply-templates select="." mode="id"/>
			</xsl:attribute>
			<xsl:value-of select="normalize-space(d:title)"/>
		</entry>
		<xsl:apply-templates select="d:section[@role='topic']" mode="toc">
			<xsl:with-param name="level" select="$level + 1"/>
		</xsl:apply-templates>
	</xsl:template>

	<xsl:template match="d:section[@role='topic']">
		<xsl:param name="level" select="1"/>
		<xsl:call-template name="topic">
			<xsl:with-param name="text" select="normalize-space(d:title)"/>
			<xsl:with-param name="level" select="$level"/>
		</xsl:call-template>
	</xsl:template>

	<!-- A topic starts a page with its heading (a bookmark at its level), then its inline sections,
		the trial notice, and its subtopics one level down. Heading styles stop at Heading4. The
		overview (the article's own inline sections) is a topic too; its subtopics are not. -->
	<xsl:template name="topic">
		<xsl:param name="text"/>
		<xsl:param name="level" select="1"/>
		<pagebreak/>
		<heading level="{$level}">
			<xsl:attribute name="style">
				<xsl:value-of select="concat('Heading', $level - ($level &gt; 4) * ($level - 4))"/>
			</xsl:attribute>
			<xsl:attribute name="id">
				<xsl:apply-templates select="." mode="id"/>
			</xsl:attribute>
			<xsl:if test="$includeBookmarks">
				<xsl:attribute name="bookmark">
					<xsl:choose>
						<xsl:when test="normalize-space(d:titleabbrev)">
							<xsl:value-of select="normalize-space(d:titleabbrev)"/>
						</xsl:when>
						<xsl:otherwise>
							<xsl:value-of select="$text"/>
						</xsl:otherwise>
					</xsl:choose>
				</xsl:attribute>
			</xsl:if>
			<xsl:value-of select="$text"/>
		</heading>
		<xsl:apply-templates select="d:section[@role='inline']"/>
		<xsl:if test="$license = 'trial'">
			<para style="Subheading">Notice</para>
			<para style="Normal">This document was created with a trial version. This notice is removed once a valid license is purchased.</para>
		</xsl:if>
		<xsl:apply-templates select="self::d:section/d:section[@role='topic']">
			<xsl:with-param name="level" select="$level + 1"/>
		</xsl:apply-templates>
	</xsl:template>

	<!-- The article is matched as the overview topic; its id is its generated id. -->
	<xsl:template match="d:article" mode="id">
		<xsl:value-of select="generate-id()"/>
	</xsl:template>

	<xsl:template match="d:section[@role='inline']">
		<xsl:if test="d:title">
			<para style="Subheading">
				<xsl:apply-templates select="d:title/node()" mode="inline"/>
			</para>
		</xsl:if>
		<xsl:call-template name="blocks"/>
	</xsl:template>

	<!-- ******** Blocks ******** -->

	<!-- Renders the children of the context node as blocks. Runs of inline nodes (text, inline
		elements, processing instructions) between block elements become paragraphs. -->
	<xsl:template name="blocks">
		<xsl:param name="style" select="'Normal'"/>
		<xsl:param name="align"/>
		<xsl:for-each select="node()[not(self::d:title or self::d:titleabbrev or self::d:info)]">
			<xsl:variable name="previous" select="preceding-sibling::node()[not(self::comment() or self::text()[normalize-space() = '']
				or self::d:title or self::d:titleabbrev or self::d:info)][1]"/>
			<xsl:choose>
				<xsl:when test="key('block', generate-id())">
					<xsl:apply-templates select="."/>
				</xsl:when>
				<xsl:when test="self::comment() or self::text()[normalize-space() = '']"/>
				<xsl:when test="$previous and not(key('block', generate-id($previous)))"/>
				<xsl:otherwise>
					<para style="{$style}">
						<xsl:if test="$align">
							<xsl:attribute name="align"><xsl:value-of select="$align"/></xsl:attribute>
						</xsl:if>
						<xsl:apply-templates select="." mode="run"/>
					</para>
				</xsl:otherwise>
			</xsl:choose>
		</xsl:for-each>
	</xsl:template>

	<xsl:template match="node()" mode="run">
		<xsl:variable name="next" select="following-sibling::node()[1]"/>
		<xsl:apply-templates select="." mode="inline"/>
		<xsl:if test="$next and not(key('block', generate-id($next)))">
			<xsl:apply-templates select="$next" mode="run"/>
		</xsl:if>
	</xsl:template>

	<!-- Unknown block elements render their content. -->
	<xsl:template match="*">
		<xsl:call-template name="blocks"/>
	</xsl:template>

	<xsl:template match="d:para | d:simpara">
		<xsl:choose>
			<xsl:when test="node()">
				<xsl:call-template name="blocks">
					<xsl:with-param name="align" select="@role[. = 'center' or . = 'right']"/>
				</xsl:call-template>
			</xsl:when>
			<xsl:when test="not(@class = 'injected')">
				<para style="Normal"/>
			</xsl:when>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:bridgehead">
		<xsl:variable name="level" select="substring-after(@renderas, 'sect')"/>
		<para>
			<xsl:attribute name="style">
				<xsl:choose>
					<xsl:when test="@renderas = 'other'">Title</xsl:when>
					<xsl:when test="$level &gt;= 1 and $level &lt;= 4">
						<xsl:value-of select="concat('Heading', $level)"/>
					</xsl:when>
					<xsl:otherwise>Subheading</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:if test="@renderas = 'other'">
				<xsl:attribute name="align">center</xsl:attribute>
			</xsl:if>
			<xsl:apply-templates mode="inline"/>
		</para>
	</xsl:template>

	<xsl:template match="d:programlisting | d:screen">
		<para style="CodeListing" preserve="true">
			<xsl:apply-templates mode="inline"/>
		</para>
	</xsl:template>

	<xsl:template match="d:itemizedlist">
		<list type="bullet">
			<xsl:apply-templates select="d:listitem"/>
		</list>
	</xsl:template>

	<xsl:template match="d:orderedlist">
		<list>
			<xsl:attribute name="type">
				<xsl:choose>
					<xsl:when test="@numeration = 'loweralpha'">a</xsl:when>
					<xsl:when test="@numeration = 'upperalpha'">A</xsl:when>
					<xsl:when test="@numeration = 'lowerroman'">i</xsl:when>
					<xsl:when test="@numeration = 'upperroman'">I</xsl:when>
					<xsl:otherwise>1</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:if test="@startingnumber">
				<xsl:attribute name="start"><xsl:value-of select="@startingnumber"/></xsl:attribute>
			</xsl:if>
			<xsl:apply-templates select="d:listitem"/>
		</list>
	</xsl:template>

	<!-- A list item may hold blocks, or text and links directly. -->
	<xsl:template match="d:listitem">
		<item>
			<xsl:call-template name="blocks"/>
		</item>
	</xsl:template>

	<xsl:template match="d:simplelist[@type = 'inline' or not(@type)]">
		<para style="Normal">
			<xsl:for-each select="d:member">
				<xsl:if test="position() &gt; 1">, </xsl:if>
				<xsl:apply-templates mode="inline"/>
			</xsl:for-each>
		</para>
	</xsl:template>

	<xsl:template match="d:simplelist">
		<list>
			<xsl:attribute name="type">
				<xsl:choose>
					<xsl:when test="@type = 'vert'">none</xsl:when>
					<xsl:otherwise>dash</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:for-each select="d:member">
				<item>
					<para style="Normal"><xsl:apply-templates mode="inline"/></para>
				</item>
			</xsl:for-each>
		</list>
	</xsl:template>

	<xsl:template match="d:variablelist">
		<xsl:for-each select="d:varlistentry">
			<para style="Normal">
				<b>
					<xsl:for-each select="d:term">
						<xsl:if test="position() &gt; 1"><br/></xsl:if>
						<xsl:apply-templates mode="inline"/>
					</xsl:for-each>
				</b>
			</para>
			<list type="none">
				<xsl:apply-templates select="d:listitem"/>
			</list>
		</xsl:for-each>
	</xsl:template>

	<!-- The print image (PNG) is preferred; the screen one is the fallback. A text object (the
		compositor name in content model tables) follows as text. -->
	<xsl:template match="d:mediaobject">
		<xsl:variable name="print" select="d:imageobject/d:imagedata[@role = 'print']"/>
		<xsl:choose>
			<xsl:when test="$print">
				<xsl:apply-templates select="$print[1]"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-templates select="d:imageobject/d:imagedata[1]"/>
			</xsl:otherwise>
		</xsl:choose>
		<xsl:apply-templates select="d:textobject"/>
	</xsl:template>

	<xsl:template match="d:imagedata">
		<image src="{concat($imageFolder, '\', @fileref)}">
			<xsl:if test="@contentwidth">
				<xsl:attribute name="width"><xsl:value-of select="@contentwidth"/></xsl:attribute>
			</xsl:if>
			<xsl:if test="@contentdepth">
				<xsl:attribute name="height"><xsl:value-of select="@contentdepth"/></xsl:attribute>
			</xsl:if>
			<xsl:if test="../@role = 'left' or ../@role = 'center' or ../@role = 'right'">
				<xsl:attribute name="align"><xsl:value-of select="../@role"/></xsl:attribute>
			</xsl:if>
		</image>
	</xsl:template>

	<!-- ******** Tables ******** -->

	<!-- Layout tables have no borders; reference and grouped tables follow the border setting.
		Grouped rows are indented by their group level; endGroup rows are dropped. -->
	<xsl:template match="d:informaltable | d:table">
		<xsl:variable name="rows" select="(d:thead | d:tgroup/d:thead)/d:tr | (d:tbody | d:tgroup/d:tbody)/d:tr[not(starts-with(@class, 'endGroup'))] | d:tr"/>
		<xsl:if test="$rows">
			<table borders="{$includeTableCellBorders and not(@class = 'layout')}">
				<xsl:attribute name="widths">
					<xsl:for-each select="d:col | d:colgroup/d:col | d:tgroup/d:colspec">
						<xsl:if test="position() &gt; 1">
							<xsl:text> </xsl:text>
						</xsl:if>
						<xsl:value-of select="translate(@width | @colwidth, '%*', '')"/>
					</xsl:for-each>
				</xsl:attribute>
				<xsl:for-each select="$rows">
					<xsl:variable name="indent">
						<xsl:choose>
							<xsl:when test="starts-with(@class, 'startGroup')">
								<xsl:value-of select="number(substring-after(@class, 'startGroup'))"/>
							</xsl:when>
							<xsl:when test="starts-with(@class, 'group')">
								<xsl:value-of select="number(substring-after(@class, 'group')) + 1"/>
							</xsl:when>
							<xsl:otherwise>0</xsl:otherwise>
						</xsl:choose>
					</xsl:variable>
					<row>
						<xsl:if test="parent::d:thead">
							<xsl:attribute name="header">true</xsl:attribute>
						</xsl:if>
						<xsl:for-each select="d:th | d:td">
							<cell>
								<xsl:if test="@align">
									<xsl:attribute name="align"><xsl:value-of select="@align"/></xsl:attribute>
								</xsl:if>
								<xsl:if test="position() = 1 and $indent &gt; 0">
									<xsl:attribute name="indent"><xsl:value-of select="$indent * 10"/></xsl:attribute>
								</xsl:if>
								<xsl:if test="@class = 'keyIcon'">
									<image src="{concat($imageFolder, '\PrimaryKeyPrint.png')}" height="8pt"/>
								</xsl:if>
								<xsl:call-template name="blocks">
									<xsl:with-param name="style">
										<xsl:choose>
											<xsl:when test="self::d:th">TableHeading</xsl:when>
											<xsl:otherwise>Normal</xsl:otherwise>
										</xsl:choose>
									</xsl:with-param>
									<xsl:with-param name="align" select="@align"/>
								</xsl:call-template>
							</cell>
						</xsl:for-each>
					</row>
				</xsl:for-each>
			</table>
		</xsl:if>
	</xsl:template>

	<!-- ******** Inline content ******** -->

	<xsl:template match="text()" mode="inline">
		<xsl:value-of select="."/>
	</xsl:template>

	<xsl:template match="*" mode="inline">
		<xsl:apply-templates mode="inline"/>
	</xsl:template>

	<!-- Paragraphs inside a header or footer annotation are joined with line breaks. -->
	<xsl:template match="d:para | d:simpara" mode="inline">
		<xsl:if test="preceding-sibling::d:para or preceding-sibling::d:simpara">
			<br/>
		</xsl:if>
		<xsl:apply-templates mode="inline"/>
	</xsl:template>

	<xsl:template match="comment()" mode="inline"/>

	<xsl:template match="d:emphasis[@role = 'strong' or @role = 'bold']" mode="inline">
		<b><xsl:apply-templates mode="inline"/></b>
	</xsl:template>

	<xsl:template match="d:emphasis | d:errortext" mode="inline">
		<i><xsl:apply-templates mode="inline"/></i>
	</xsl:template>

	<xsl:template match="d:subscript" mode="inline">
		<sub><xsl:apply-templates mode="inline"/></sub>
	</xsl:template>

	<xsl:template match="d:superscript" mode="inline">
		<sup><xsl:apply-templates mode="inline"/></sup>
	</xsl:template>

	<xsl:template match="d:link[@linkend]" mode="inline" priority="1">
		<link target="{@linkend}"><xsl:apply-templates mode="inline"/></link>
	</xsl:template>

	<xsl:template match="d:link[@*[local-name() = 'href' or local-name() = 'url']]" mode="inline">
		<link url="{@*[local-name() = 'href' or local-name() = 'url']}">
			<xsl:apply-templates mode="inline"/>
			<xsl:if test="not(node())">
				<xsl:value-of select="@*[local-name() = 'href' or local-name() = 'url']"/>
			</xsl:if>
		</link>
	</xsl:template>

	<xsl:template match="processing-instruction('lb')" mode="inline">
		<br/>
	</xsl:template>

	<!-- <?twfield name="..."?>: the document title is filled in here, the others by the renderer. -->
	<xsl:template match="processing-instruction('twfield')" mode="inline">
		<xsl:variable name="name" select="substring-before(substring-after(., 'name=&quot;'), '&quot;')"/>
		<xsl:choose>
			<xsl:when test="$name = 'document-title'">
				<xsl:value-of select="$title"/>
			</xsl:when>
			<xsl:otherwise>
				<field name="{$name}"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="processing-instruction()" mode="inline"/>

</xsl:stylesheet>
